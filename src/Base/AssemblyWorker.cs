/*
 * Sends a page's channel request to the server on a background task and passes the JSON reply, or
 * an error reply built here, back to a page function in the settings window. The endpoint comes
 * from the FormRequest name and the body from FormParam.json. The window is FormParam.parentForm,
 * or the open settings window when that is null. When there is no function name or no window, the
 * reply is logged instead.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Base
{
    /// <summary>
    /// 渠道请求 (Weibo, WeCom): each request posts the page's JSON to the server's channel
    /// endpoint of its name and hands the reply to the page function named in the parameter.
    /// </summary>
    public static class AssemblyWorker
    {
        /// <summary>
        /// Each member's name becomes the last path segment, so renaming a member changes the
        /// endpoint it calls. For example, WeWork_Groups_Form posts to
        /// /api/channel/WeWork_Groups_Form.
        /// </summary>
        public enum FormRequest
        {
            WeiBoList_Form,
            WeiBoSettingsBind_Form,
            UserAccount_Weibo_Auth_Form,
            WeiboStatusesMentions_Form,
            WeiboCommentsMentions_Form,
            WeiboCommentsShow_Form,
            WeiboCommentsCreate_Form,
            WeiboCommentsReply_Form,
            WeiBoRecord_Form,
            WeWorkList_Form,
            WeWork_Del_Form,
            WeWorkSettingsBind_Form,
            WeWork_Auth_Form,
            WeWork_Groups_Form
        }

        public static void Invork(FormRequest request, FormParam param)
        {
            // Invork returns at once, and the page learns the result only through its callback. An
            // exception, including a null param, is only logged, so the page then gets no call.
            Task.Run(() =>
            {
                try
                {
                    // Blank json sends no body, and invalid JSON throws into the catch.
                    object body = string.IsNullOrWhiteSpace(param.json) ? null : JsonConvert.DeserializeObject(param.json);
                    HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/api/channel/" + request, body);
                    JObject reply = result != null && result.StatusCode == HttpStatusCode.OK ? result.JsonToObject<JObject>() : null;
                    // A missing or non-OK reply becomes {code:500, msg:"error", data:"",
                    // message:Res.Setting.String1}, so the page function is still called with a
                    // JSON object.
                    string data = reply != null ? reply.ToString(Formatting.None) : JsonConvert.SerializeObject(new ResultJson(500, "error", "", Res.Setting.String1));
                    FSettings form = param.parentForm ?? FSettings.Instance;
                    if (string.IsNullOrEmpty(param.callback) || form == null)
                    {
                        LogHelper.Log("AssemblyWorker." + request, data);
                        return;
                    }
                    // data is JSON text written straight into the call, for example
                    // onList({"code":0});
                    form.ExecuteJavascript(param.callback + "(" + data + ");");
                }
                catch (Exception ex)
                {
                    LogHelper.Log("AssemblyWorker." + request, ex.ToString());
                }
            });
        }
    }

    /// <summary>
    /// 页面请求的参数: the page's JSON, the page function that gets the reply, the window.
    /// </summary>
    public class FormParam
    {
        /// <summary>
        /// The name of a page function, which is called as callback(reply).
        /// </summary>
        public string callback;
        public string json;
        public FSettings parentForm;
    }

    public class WeiboListParam : FormParam { }
    public class WeiBoListParam : FormParam { }
    public class WeiBoBindParam : FormParam { }
    public class WeiBoAccountParam : FormParam { }
    public class WeiboStatusesMentionsParam : FormParam { }
    public class WeiboCommentsMentionsParam : FormParam { }
    public class WeiboCommentsShowParam : FormParam { }
    public class WeiboCommentsCreateParam : FormParam { }
    public class WeWorkListParam : FormParam { }
    public class WeWorkBindParam : FormParam { }
    public class WeWorkGroupListParam : FormParam { }

    /// <summary>
    /// 返回页面的结果
    /// </summary>
    public class ResultJson
    {
        public ResultJson(int code, string msg, string data, string message)
        {
            this.code = code;
            this.msg = msg;
            this.data = data;
            this.message = message;
        }

        public int code { get; set; }
        public string msg { get; set; }
        public string data { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// 界面文字 (Lib.Local.Get("LAB_n")): labels looked up by number are hidden strings, not
    /// decoded (empty).
    /// </summary>
    public class Lib
    {
        /// <summary>
        /// Local is reached through the class itself, and PublicMethods through Instance.
        /// </summary>
        public static readonly Lib Instance = new Lib();
        public static readonly LibLocal Local = new LibLocal();
        public readonly LibPublicMethods PublicMethods = new LibPublicMethods();

        public class LibLocal
        {
            /// <summary>
            /// Returns string.Empty for every id.
            /// </summary>
            public string Get(string id)
            {
                return string.Empty;
            }
        }

        public class LibPublicMethods
        {
            /// <summary>
            /// Shows a modal box and returns only after it is closed.
            /// </summary>
            public void MsgBoxShow(string text, string title)
            {
                System.Windows.Forms.MessageBox.Show(text, title);
            }
        }
    }
}
