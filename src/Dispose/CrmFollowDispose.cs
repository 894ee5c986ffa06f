/*
 * Init passes the page's parameter to Notify, naming the page event crmGetSingleCustomer.
 */
using CefSharp;
using LandaTix.Forms;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// CRM单个客户
    /// </summary>
    public class CrmFollowDispose : PageDispose
    {
        public void Init(string param)
        {
            Notify("crmGetSingleCustomer", "/crm/getcustomer", param);
        }
    }
}
