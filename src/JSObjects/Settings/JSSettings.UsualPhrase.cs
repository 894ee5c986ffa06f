/*
 * Lets the browser page pick a folder through a native dialog and load the user's usual phrases
 * from the server, replying by running a named JavaScript callback on parentForm. Phrase loading
 * posts an authenticated request, treats it as successful only when the HTTP status is OK and the
 * errcode field equals success, then, on the UI thread, stores the parsed data array in arraytags.
 * BindUsualPhrase also sends that data back to the page, while BindUsualPhraseNull only refreshes
 * arraytags. Exceptions are logged rather than rethrown.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Windows.Forms;
namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void SelectDiccomFolder(string callback)
        {
            string str = null;
            bool state = false;
            try
            {
                var f = new FolderBrowserDialog();
                f.Description = LandaTix.Res.Public.String6;
                f.ShowNewFolderButton = true;
                // ShowDialog is marshalled onto the form's thread through Invoke, and the object
                // result is cast back to DialogResult.
                DialogResult result = (DialogResult)parentForm.Invoke(new Func<DialogResult>(f.ShowDialog));
                if (result == DialogResult.OK)
                {
                    str = f.SelectedPath;
                    state = true;
                }
                // The path is escaped and wrapped in single quotes, so backslashes or quotes in it
                // cannot break the generated script; on cancel state is false.
                parentForm.ExecuteJavascript(callback + "({state:" + (state ? "true" : "false") + ",filepath:" + JsonConvert.ToString(str, '\'') + "})");
            }
            catch (Exception ex)
            {
                // Only logged, so the callback is never called and the page gets no reply.
                LogHelper.Log("获取选择文件夹" + ex.ToString());
            }
        }

        /// <summary>
        /// 从服务器加载个人常用语
        /// </summary>
        /// <param name="callback"></param>
        public void BindUsualPhrase(string callback)
        {
            try
            {
                //请求服务器
                string url = Config.ServerURL + "/webapi.php?action=getwords&page=1&size=20000";
                string json = "";
                HttpResult ret = HttpModule.HttpPost_WithAuth(url, json);
                // Success needs all three: status 200, a body that parses to a JSON object, and an
                // errcode of success; anything else ends in the failure branch.
                bool success = ret.StatusCode == HttpStatusCode.OK;
                JObject jData = null;
                if (success) jData = JsonConvert.DeserializeObject(ret.Html) as JObject;
                if (success && (jData != null))
                {
                    EnumErrorCode errcode = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                    success = errcode == EnumErrorCode.success;
                }
                else
                {
                    success = false;
                }
                // Both the arraytags update and the script call run on the UI thread, using the
                // success flag and jData captured here.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        //获取常用语列表
                        JArray data = JsonConvert.DeserializeObject<JArray>(CheckData.Check_String(jData["data"]));
                        arraytags = data;

                        // The page receives the original data token serialized without
                        // indentation, not the reparsed array.
                        parentForm.ExecuteJavascript(callback + "({state:true,id:'',data:" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + "})");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(callback + "({state:false,error:'" + Res.Setting.String1 + "'})");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Setting.String51 + ex.ToString());
            }
        }

        /// <summary>
        /// Repeats the same request and parsing as BindUsualPhrase but never runs the callback, and
        /// on failure leaves arraytags unchanged.
        /// </summary>
        public void BindUsualPhraseNull(string callback)
        {
            try
            {
                //请求服务器
                string url = Config.ServerURL + "/webapi.php?action=getwords&page=1&size=20000";
                string json = "";
                HttpResult ret = HttpModule.HttpPost_WithAuth(url, json);
                bool success = ret.StatusCode == HttpStatusCode.OK;
                JObject jData = null;
                if (success) jData = JsonConvert.DeserializeObject(ret.Html) as JObject;
                if (success && (jData != null))
                {
                    EnumErrorCode errcode = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                    success = errcode == EnumErrorCode.success;
                }
                else
                {
                    success = false;
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        //获取常用语列表
                        JArray data = JsonConvert.DeserializeObject<JArray>(CheckData.Check_String(jData["data"]));
                        arraytags = data;
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Setting.String51 + ex.ToString());
            }
        }
    }
}
