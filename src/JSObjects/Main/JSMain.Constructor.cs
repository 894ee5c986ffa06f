/*
 * Builds the main page's script object: it keeps the owning form, plays a sound cue, then
 * activates the first index tab and the app tab.
 */
using System.Windows.Forms;

using CefSharp;
using CefSharp.WinForms;

using LandaTix.Forms;
using LandaTix.Res;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
namespace LandaTix.Code.JSObjects.Main
{
	/// <summary>
	/// 右边栏
	/// </summary>
	public partial class JSMain
	{
		/// <summary>
		/// 页面加载完成回调
		/// </summary>
		public JSMain(FMain parent)
		{
			// parentForm is set first because both script calls below go through it.
			parentForm = parent;
            Sound.PlayAudio(Sound.AudioFile.dldrsg);            
			parentForm.ExecuteJavascript("ActiveIndexTabMenu(0);");
			parentForm.ExecuteJavascript("ActiveAppTab()");
		}

		#region JS接口

		#endregion JS接口
	}
}
