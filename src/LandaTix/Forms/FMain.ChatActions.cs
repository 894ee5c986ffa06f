/*
 * Keeps one handler object per kind of page request on the main form, each created at a different
 * time: the four CRM handlers by InitCrmDispose, the export handler on first use, and the rest
 * together with the form.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Dispose;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        // 页面请求处理: CRM, evaluation, history, export and leave messages, as JSMain calls them.
        internal CrmCustomerDispose crmCustomerDispose;
        /// <summary>
        /// The CRM handlers stay null until InitCrmDispose runs, and a second call replaces all
        /// four with new objects.
        /// </summary>
        internal CrmDetailDispose crmDetailDispose;
        internal CrmFollowDispose crmFollowDispose;
        internal CrmFollowRecordDispose crmFollowRecordDispose;
        internal readonly ChatEvaluateDispose chatEvaluateDispose = new ChatEvaluateDispose();
        internal readonly HiswinDispose hiswinDispose = new HiswinDispose();
        private ExphisDispose _exphisDispose;
        /// <summary>
        /// Created on the first read and given this form; later reads return that same object.
        /// </summary>
        internal ExphisDispose exphisDispose { get { return _exphisDispose ?? (_exphisDispose = new ExphisDispose(this)); } }
        internal readonly LeavemsgDispose leavemsgDispose = new LeavemsgDispose();

        /// <summary>
        /// 页面加载状态: the page's loading mark on or off.
        /// </summary>
        public void SetPageLoadingStatus(bool loading)
        {
            ExecuteJavascript(MessageJsHelper.CreatePageLoading(loading));
        }

        /// <summary>
        /// CRM处理初始化
        /// </summary>
        public void InitCrmDispose()
        {
            crmCustomerDispose = new CrmCustomerDispose();
            crmDetailDispose = new CrmDetailDispose();
            crmFollowDispose = new CrmFollowDispose();
            crmFollowRecordDispose = new CrmFollowRecordDispose();
        }
    }
}
