/*
 * Relays two page requests to the server on a pool thread and answers the page by building a call
 * to a named script function, run on the form's UI thread. Each request posts with authentication.
 * A reply counts as success only when the status is 200, the body parses to a JSON object, and
 * that object's code field equals success. On success the reply's data field is passed to the
 * callback. Otherwise the callback gets an error object with a localized message. Exceptions
 * inside the worker are only logged and the page gets no reply.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LandaTix.Code.Enums;
using System.Threading.Tasks;
using LandaTix.Code.Data;
using LandaTix.Code.Common;
using LandaTix.Code.Net;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void ClientSave(string json, string callback)
        {
            try
            {
                Task.Run(() =>
               {
                   try
                   {
                       JObject obj = JsonConvert.DeserializeObject<JObject>(json);

                       // A body of JSON null gives null here and the method returns without
                       // calling the page. Malformed JSON throws and is only logged.
                       if (obj == null)
                       {
                           return;
                       }

                       //向服务器更新
                       string url = Config.ServerURL + "/JSResult/ClientSave";
                       // The page's JSON is parsed again for posting, and obj is kept only to read
                       // key when answering.
                       var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                       JObject jData = null;
                       // Starts as error, so a non-200 status, a non-object body or a missing code
                       // all take the error branch.
                       EnumErrorCode code = EnumErrorCode.error;
                       var success = result.StatusCode == System.Net.HttpStatusCode.OK;
                       if (success)
                       {
                           jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                           var hasData = jData != null;
                           if (hasData)
                           {
                               code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Str.code]);
                           }
                       }
                       parentForm.InvokeOnUiThreadIfRequired(() =>
                       {
                           bool ok = code == EnumErrorCode.success;
                           if (ok)
                           {
                               // jData is non-null here because code only becomes success after
                               // the null check. The request's key is appended unquoted as a
                               // second argument, so data {"a":1} and key 5 give cb({"a":1},5).
                               parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData[Res.Str.data], Formatting.None, Consts.DateTimeConverter) + "," + obj["key"]?.ToString() + ")");
                           }
                           else
                           {
                               parentForm.ExecuteJavascript(callback + "({\"code\":0,\"message\":\"" + Res.Setting.String1 + "\"})");
                           }
                       });
                   }
                   catch (Exception ex)
                   {
                       LogHelper.Log("ClientSave Exception:" + ex.ToString());
                   }
               });
            }
            catch (Exception ex)
            {
                // Only a failure to start the task lands here. This reply lacks the message field
                // that the error branch sends.
                LogHelper.Log("QueueUserWorkItem ClientSave Exception:" + ex.ToString());
                parentForm.ExecuteJavascript(callback + "({\"code\":0})");
            }
        }

        public void GetClientInfo(string callback)
        {
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        string url = Config.ServerURL + "/JSResult/GetClientInfo";
                        var result = HttpModule.HttpPost_WithAuth(url, null);
                        // success is set only inside the null check, so jData is non-null whenever
                        // the success branch reads it.
                        bool success = false;
                        JObject jData = null;
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                            var hasData = jData != null;
                            if (hasData)
                            {
                                var code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Str.code]);
                                bool ok = code == EnumErrorCode.success;
                                if (ok)
                                {
                                    success = true;
                                }
                            }
                        }
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (success)
                            {
                                // Unlike ClientSave, data is serialized without the date converter
                                // and the callback receives a single argument.
                                var callbackJson = callback + "(" + JsonConvert.SerializeObject(jData[Res.Str.data], Formatting.None) + ")";
                                parentForm.ExecuteJavascript(callbackJson);
                            }
                            else
                            {
                                parentForm.ExecuteJavascript(callback + "({\"code\":0,\"message\":\"" + Res.Setting.String1 + "\"})");
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("GetClientInfo Exception:" + ex.ToString());
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("QueueUserWorkItem GetClientInfo Exception:" + ex.ToString());
                parentForm.ExecuteJavascript(callback + "({\"code\":0})");
            }

        }
    }
}
