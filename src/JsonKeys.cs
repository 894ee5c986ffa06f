/*
 * Gathers the reply key names, page-script fragments, a request-body builder and a background-run
 * helper that the settings code uses. Many of these classes repeat the same "code" and "data" keys
 * under different names.
 */
namespace LandaTix.Code
{
    /// <summary>
    /// 回复中的键名: the keys the settings pieces read from the server's replies, by the names each piece uses.
    /// </summary>
    public static class ApiDataKeys
    {
        public const string Code = "code";
        public const string Setting = "setting";
    }

    public static class CJsonKeyName
    {
        public const string code = "code";
        public const string data = "data";
    }

    public static class FieldName
    {
        public const string Code = "code";
        public const string Data = "data";
    }

    /// <summary>
    /// 提示框标题
    /// </summary>
    public static class RString
    {
        public const string System = "系统提示";
    }
}

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 回复中的键名 (JSSettings.AvatarMyInfo.cs)
    /// </summary>
    public static class Data
    {
        public const string state = "state";
        public const string msg = "msg";
    }

    /// <summary>
    /// 回复中的键名 (JSSettings.NickNameSignature.cs)
    /// </summary>
    public static class Dictionary
    {
        public const string ErrorCode = "code";
        public const string Data = "data";
    }
}

namespace LandaTix.Code
{
    /// <summary>
    /// 页面脚本的开头和结尾
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// A message placed between JSMETHOD_JS003 and JSMETHOD_END makes alert('message'); the
        /// text lands inside single quotes exactly as given.
        /// </summary>
        public const string JSMETHOD_JS003 = "alert('";
        public const string JSMETHOD_END = "');";
    }
}

namespace LandaTix.Code
{
    /// <summary>
    /// 接口路径、键名和提示 (JSSettings.SaveUserInfo.cs)
    /// </summary>
    public static class ConstDefine
    {
        public const string gstrModifyUserInfo = "/user/modifyuserinfo";
        public const string gstrModifyUserSetting = "/user/modifyusersetting";
        public const string gstrerror = "error";
        public const string gstrexcepr = "JSSettings 异常:";
    }

    /// <summary>
    /// 接口路径、键名和脚本 (JSSettings.ValidateUserInfo.cs)
    /// </summary>
    public static class ConstHelper
    {
        public const string Html_User_SubmitUserInfo = "/user/submituserinfo";
        public const string Html_User_ValidateUserInfo = "/user/validateuserinfo";
        /// <summary>
        /// Same alert text as Constant.JSMETHOD_JS003 and Constant.JSMETHOD_END.
        /// </summary>
        public const string JsAlertPrefix = "alert('";
        public const string JsAlertSuffix = "');";
        public const string Prop_code = "code";
        public const string Prop_data = "data";
        public const string RequestException = "JSSettings 请求异常:";
    }

    /// <summary>
    /// 客户端接口的请求体 (ClientApi.ashx): the method's name.
    /// </summary>
    public static class CommonProtocol
    {
        public static string GetPRC(System.Reflection.MethodBase method)
        {
            // Only the method's name is sent; for example, a MethodBase for GetList gives
            // {"method":"GetList"}. A null method throws NullReferenceException.
            return Newtonsoft.Json.JsonConvert.SerializeObject(new { method = method.Name });
        }
    }

    /// <summary>
    /// 页面函数调用
    /// </summary>
    public static class JSCallFunStrByM
    {
        public static string ModifyServerSignatureByKick(string param, string message)
        {
            // Both arguments are serialized as JSON strings, so quotes and backslashes are escaped
            // and a null argument becomes null. For example, ("a", "b") gives
            // ModifyServerSignatureByKick("a","b");.
            return "ModifyServerSignatureByKick(" + Newtonsoft.Json.JsonConvert.SerializeObject(param) + "," + Newtonsoft.Json.JsonConvert.SerializeObject(message) + ");";
        }
    }

    /// <summary>
    /// 后台执行
    /// </summary>
    public static class ActionExtensions
    {
        public static void CallActionOnThread(this System.Action action)
        {
            // The returned Task is discarded, so the caller neither waits for the action nor sees
            // any exception it throws; that exception stays on the task.
            System.Threading.Tasks.Task.Run(action);
        }
    }
}
