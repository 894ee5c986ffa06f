/*
 * Nests in the partial form class a delegate type with no parameters or result.
 */
using System.Windows.Forms;
using Mi.UI;

namespace LandaTix.Forms
{
    public partial class FMain : UIForm
    {
        public delegate void SendHandleMessageDelegate();
    }
}
