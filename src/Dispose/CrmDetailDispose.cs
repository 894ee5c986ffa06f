/*
 * Passes the page's single-customer update and its callback to the base Reply helper.
 */
using CefSharp;
using LandaTix.Forms;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// CRM客户详情
    /// </summary>
    public class CrmDetailDispose : PageDispose
    {
        public void SingleUpdate(IJavascriptCallback jscb, string param)
        {
            Reply("/crm/singleupdate", param, jscb);
        }
    }
}
