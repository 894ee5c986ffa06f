/*
 * Connects the CRM customer list page to the base helpers: Init calls Notify with the page event
 * crmGetCustomers and no parameters, while batch update and add pass the page's JSON and callback
 * to Reply.
 */
using CefSharp;
using LandaTix.Forms;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// CRM客户列表
    /// </summary>
    public class CrmCustomerDispose : PageDispose
    {
        public void Init()
        {
            Notify("crmGetCustomers", "/crm/customers", null);
        }

        public void BathUpdate(IJavascriptCallback jscb, string param)
        {
            Reply("/crm/batchupdate", param, jscb);
        }

        public void AddCustomer(IJavascriptCallback jscb, string param)
        {
            Reply("/crm/addcustomer", param, jscb);
        }
    }
}
