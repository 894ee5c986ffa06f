/*
 * Bridges JavaScript in the embedded browser to a backend server. Each method takes a JSON
 * parameter string and a JavaScript callback, returns at once, and lets a background task post
 * that JSON with authentication to a server URL. The response body is parsed as JSON, and an
 * integer status field is read into EnumErrorCode. Back on the form's UI thread, a success status
 * sends serialized JSON to the callback; otherwise a script is run on the form. An exception
 * during the request or parsing is only logged, so the callback is then never invoked.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Main;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using LandaTix.Res;
using System.Media;
using System.Net;
using System.Threading.Tasks;
using ThoughtWorks.QRCode.Codec;
using System.Web;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        #region 调用后台方法 返回Json类型数据

        /// <summary>
        /// 调用后台方法 返回Json类型数据
        /// </summary>
        /// <param name="param">Json参数</param>
        /// <param name="callback">返回Json回调函数</param>
        public void GetData(string param, IJavascriptCallback callback)
        {
            // Work runs off the calling thread, so the HTTP round trip does not block the
            // browser's JavaScript binding, and the method returns before any result exists.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    JObject jData = new JObject();
                    // Stays error unless a 200 response parses and carries a status field, so a
                    // failed request falls through to the failure script below.
                    EnumErrorCode code = EnumErrorCode.error;

                    string url = Config.ServerURL + LanguageHelper.GetValue(10);
                    // JObject.Parse throws on a param that is not a JSON object; that lands in the
                    // catch, and nothing is sent back to script.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                        {
                            // Check_Int turns the status token into an int, which is cast straight
                            // to EnumErrorCode; only a value equal to success lets the payload
                            // through.
                            code = (EnumErrorCode)CheckData.Check_Int(jData[LanguageHelper.GetValue(11)]);
                        }
                    }
                    else
                    {
                        jData = null;
                    }

                    // CefSharp callbacks and form scripting are handled on the UI thread, so
                    // result handling is marshalled there.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // Only the sub-field selected by key 12 is serialized, without
                            // indentation, and handed to the callback; the rest of the response is
                            // dropped.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[LanguageHelper.GetValue(12)], Formatting.None));
                        }
                        else
                        {
                            // On failure, a fixed script built from localized pieces and
                            // Public.String48 runs on the form, carrying no detail from the
                            // response.
                            parentForm.ExecuteJavascript(LanguageHelper.GetValue(55) + Public.String48 + LanguageHelper.GetValue(19));
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LanguageHelper.GetValue(9) + ex.ToString());
                }
            });
        }
        #endregion

        #region 调用后台方法 返回Byte类型数据
        /// <summary>
        /// 调用后台方法 返回Byte类型数据
        /// </summary>
        /// <param name="param">Json参数</param>
        /// <param name="callback">返回Json回调函数</param>
        public void GetByteData(string param, IJavascriptCallback callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    JObject jData = new JObject();
                    EnumErrorCode code = EnumErrorCode.error;


                    // Posts to endpoint key 161, the same one GetDatas uses, while handling the
                    // response exactly like GetData.
                    string url = Config.ServerURL + LanguageHelper.GetValue(161);
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[LanguageHelper.GetValue(11)]);
                        }
                    }
                    else
                    {
                        jData = null;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[LanguageHelper.GetValue(12)], Formatting.None));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(LanguageHelper.GetValue(55) + Public.String48 + LanguageHelper.GetValue(19));
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Logged with message key 162, the same prefix GetDatas uses.
                    LogHelper.Log(LanguageHelper.GetValue(162) + ex.ToString());
                }
            });
        }
        #endregion

        #region 调用后台方法 返回多文件Json类型数据
        /// <summary>
        /// 调用后台方法 返回Json类型数据
        /// </summary>
        /// <param name="param">Json参数</param>
        /// <param name="callback">返回Json回调函数</param>
        public void GetDatas(string param, IJavascriptCallback callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    JObject jData = new JObject();
                    EnumErrorCode code = EnumErrorCode.error;


                    string url = Config.ServerURL + LanguageHelper.GetValue(161);
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[LanguageHelper.GetValue(11)]);
                        }
                    }
                    else
                    {
                        jData = null;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // Unlike the other two methods, a non-200 response leaves jData null and
                        // nothing happens: neither the callback nor a script runs.
                        if (jData != null)
                        {
                            if (code == EnumErrorCode.success)
                            {
                                // The whole response object, status field included, is serialized
                                // for the callback rather than one sub-field.
                                callback.ExecuteAsync(JsonConvert.SerializeObject(jData, Formatting.None));
                            }
                            else
                            {
                                // The response JSON is spliced into the script text, so on failure
                                // the page receives the server's full reply.
                                parentForm.ExecuteJavascript(Public.String48 + LanguageHelper.GetValue(18) + jData + LanguageHelper.GetValue(19));
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LanguageHelper.GetValue(162) + ex.ToString());
                }
            });
        }
        #endregion
    }
}
