/*
 * Bridge methods the page calls through CefSharp to run SQL on the server and to read the robot
 * name. Each one moves its work to a thread-pool task and posts to an authenticated endpoint under
 * Config.ServerURL. It reads the reply's code field as an EnumErrorCode, then returns to the UI
 * thread through InvokeOnUiThreadIfRequired before touching the page or the callback. The SQLite
 * call gives the callback only the data part and shows a popup otherwise, while the MySQL call
 * always answers with a Code/Data envelope. Exceptions are only logged, and the callback then gets
 * no answer.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// Js类
    /// </summary>
    public partial class JSMain
    {
        #region Javascript

        /// <summary>
        /// 执行SQL命令
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void ExecuteSqlCmd(string param, IJavascriptCallback callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Starts as error, so a non-200 status or a body that is not a JSON object
                    // falls through to the error popup.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;

                    string url = Config.ServerURL + "/api/sqlite/execute_sql";
                    // param must be JSON text; it is deserialized into a JToken before being
                    // handed to HttpPost_WithAuth as the body.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // The as-cast gives null when the body is valid JSON but not an object,
                        // for example an array, which keeps code at error.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // Only the data member reaches the page: a reply whose code equals
                            // EnumErrorCode.success and whose data is an array gives the callback
                            // that array as one-line JSON.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                            return;
                        }

                        // On failure the callback is never executed; the page only gets a
                        // layer.msg popup with Setting.String1, icon 2 and a close button.
                        parentForm.ExecuteJavascript(string.Concat("layer.msg('", Setting.String1, "', { icon: 2, closeBtn: 1 });"));
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat("[EXECUTE SQL CMD FAIL] ", ex.ToString()));
                }
            });
        }

        /// <summary>
        /// 执行MySQL命令
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void ExecuteMySqlCmd(string param, IJavascriptCallback callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/api/mysql/execute_sql";
                    // JObject.Parse throws on text that is not a JSON object; the catch then logs
                    // it and the callback gets no answer.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));

                    JObject jData = null;
                    EnumErrorCode code = EnumErrorCode.error;

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        if(jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }

                    // Unlike ExecuteSqlCmd, the callback always gets {Code, Data}. Code is the
                    // numeric EnumErrorCode and Data is null when the reply could not be read, so
                    // the page handles errors itself.
                    JObject data = new JObject();
                    data.Add("Code", (int)code);
                    data.Add("Data", jData != null ? jData["data"] : null);

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // Consts.DateTimeConverter decides how date values inside Data are
                        // written.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter));
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat("[EXECUTE MYSQL CMD FAIL] ", ex.ToString()));
                }
            });
        }

        /// <summary>
        /// 获取机器人名称
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void GetRobotName(string param, IJavascriptCallback callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    JObject obj = new JObject();

                    // The name is stored under Dict.Key.Code, not under a name key; no server
                    // request is made.
                    obj.Add(Dict.Key.Code, Config.RobotName);

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(obj, Formatting.None, Consts.DateTimeConverter));
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat("[GET ROBOT NAME FAIL] ", ex.ToString()));
                }
            });
        }
        #endregion
    }
}
