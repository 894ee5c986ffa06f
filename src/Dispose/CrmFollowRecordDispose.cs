/*
 * AddFollow passes the page's parameter to Notify, naming the page event crmAddFollow.
 */
using CefSharp;
using LandaTix.Forms;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// CRM跟进记录
    /// </summary>
    public class CrmFollowRecordDispose : PageDispose
    {
        public void AddFollow(string param)
        {
            Notify("crmAddFollow", "/crm/addfollow", param);
        }
    }
}
