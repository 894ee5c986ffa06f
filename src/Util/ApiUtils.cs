/*
 * Wraps the settings page's server calls. Each method passes a group name and an action name, and
 * for most a caller-built text body, to ServiceApi.Post and returns its reply text unchanged. No
 * method parses, checks or builds the body, so the caller chooses its format and reads any result
 * or error out of the returned text.
 */
using LandaTix.Code.Common;

namespace LandaTix.Code.Utils
{
    /// <summary>
    /// 设置页面的接口: IP blacklist (防冒号), anti-block URLs, sensitive words, working time and the
    /// work-order types and rules; each answers the server's reply text for the page.
    /// </summary>
    public static class ApiUtils
    {
        /// <summary>
        /// The group name is "antcolon" as written; add, edit and delete all post the caller's
        /// param as it is.
        /// </summary>
        public static string AddAntiColon(string param) { return ServiceApi.Post("antcolon", "add", param); }

        public static string EditAntiColon(string param) { return ServiceApi.Post("antcolon", "edit", param); }

        public static string DelAntiColon(string param) { return ServiceApi.Post("antcolon", "delete", param); }

        public static string AntiBlockInit() { return ServiceApi.Post("antiblock", "list"); }

        public static string AntiBlockSaveUrls(string jsarray) { return ServiceApi.Post("antiblock", "save", jsarray); }

        public static string SensitiveWordInit() { return ServiceApi.Post("sensitiveword", "list"); }

        /// <summary>
        /// Same group and "list" action as SensitiveWordInit; the only difference is that the
        /// caller's json is sent as the body.
        /// </summary>
        public static string SensitiveWordGetList(string json) { return ServiceApi.Post("sensitiveword", "list", json); }

        public static string SensitiveWordDel(string param) { return ServiceApi.Post("sensitiveword", "delete", param); }

        public static string SensitiveWordAdd(string param) { return ServiceApi.Post("sensitiveword", "add", param); }

        public static string SensitiveWordEdit(string param) { return ServiceApi.Post("sensitiveword", "edit", param); }

        public static string WorkingTimeInit() { return ServiceApi.Post("workingtime", "get"); }

        public static string WorkingTimeSaveSettings(string jsarray) { return ServiceApi.Post("workingtime", "save", jsarray); }

        public static string WorkOrderGetTypes() { return ServiceApi.Post("workordertype", "list"); }

        public static string WorkOrderAddType(string param) { return ServiceApi.Post("workordertype", "add", param); }

        public static string WorkOrderEditType(string param) { return ServiceApi.Post("workordertype", "edit", param); }

        public static string WorkOrderDelType(string param) { return ServiceApi.Post("workordertype", "delete", param); }

        /// <summary>
        /// Saving the order posts to the "sort" action, while WorkOrderResetOrder posts
        /// "resetorder" with no body.
        /// </summary>
        public static string WorkOrderSaveOrder(string param) { return ServiceApi.Post("workordertype", "sort", param); }

        public static string WorkOrderResetOrder() { return ServiceApi.Post("workordertype", "resetorder"); }

        public static string WorkOrderGetParam() { return ServiceApi.Post("workorderparam", "get"); }

        public static string WorkOrderSetParam(string param) { return ServiceApi.Post("workorderparam", "save", param); }
    }
}
