/*
 * Builds a batch of named method requests, sends it through a settings helper, and turns the
 * server's JSON reply into a compact object for the page's JavaScript. Both handlers follow one
 * pattern. Each starts from an error code and moves to success only when the HTTP status is OK,
 * the body parses as a JSON object, and its errorCode casts to success. It then hands a single
 * action to the parent form's UI thread. That action either runs the page callback with the
 * serialized data or executes a script built around Public.String48.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// Requests the larger set of entries, starting with System.GetSettings, and replies with
        /// both a params object and a settings value.
        /// </summary>
        public void GetSystemSettingsResponse(IJavascriptCallback callback)
        {
            try
            {
                JObject data = new JObject();
                EnumErrorCode code;
                // Each entry is an anonymous object with one M property, and entries keep the
                // order in which they are added.
                List<object> paramlist = new List<object>();
                paramlist.Add(new { M = "System.GetSettings" });
                paramlist.Add(new { M = "<unreadable 02>" });
                paramlist.Add(new { M = "<unreadable 03>" });
                paramlist.Add(new { M = "<unreadable 04>" });
                paramlist.Add(new { M = "<unreadable 05>" });
                paramlist.Add(new { M = "<unreadable 06>" });
                paramlist.Add(new { M = "<unreadable 07>" });
                paramlist.Add(new { M = "<unreadable 08>" });
                paramlist.Add(new { M = "<unreadable 09>" });
                paramlist.Add(new { M = "<unreadable 10>" });
                paramlist.Add(new { M = "<unreadable 11>" });
                paramlist.Add(new { M = "<unreadable 12>" });
                paramlist.Add(new { M = "<unreadable 13>" });
                paramlist.Add(new { M = "<unreadable 14>" });
                paramlist.Add(new { M = "<unreadable 15>" });
                paramlist.Add(new { M = "<unreadable 16>" });
                paramlist.Add(new { M = "<unreadable 17>" });
                paramlist.Add(new { M = "<unreadable 18>" });
                paramlist.Add(new { M = "<unreadable 19>" });
                paramlist.Add(new { M = "<unreadable 20>" });
                paramlist.Add(new { M = "<unreadable 21>" });
                paramlist.Add(new { M = "<unreadable 22>" });

                HttpResult result = GetSystemSettingsWithCpts(paramlist);
                JObject jsonResult = null;
                // Setting error before any checks means every failed step below falls through to
                // the error branch of packAction.
                code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // The as-cast gives null when the body is a JSON array or scalar, so such
                    // replies also stay on the error path.
                    jsonResult = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jsonResult != null)
                    {
                        // The errorCode value goes through CheckData.Check_Int and is cast to the
                        // enum. Any result other than success leaves data empty.
                        code = (EnumErrorCode)CheckData.Check_Int(jsonResult["errorCode"]);
                        if (code == EnumErrorCode.success)
                        {
                            if (jsonResult["data"]["<unreadable params key>"] != null)
                            {
                                List<ParamItem> items = jsonResult["data"]["<unreadable params key>"].ToObject<List<ParamItem>>();
                                data["<unreadable params key>"] = Consts.ParamsToJObject(items);
                            }
                            else
                            {
                                // A missing params list is stored as an explicit JSON null, so the
                                // serialized reply still carries the key with a null value.
                                data["<unreadable params key>"] = null;
                            }
                            // The settings value is copied unchanged. If it is absent, the JObject
                            // indexer returns null and the key is written as null.
                            data["<unreadable settings key>"] = jsonResult["data"]["<unreadable settings key>"];
                        }
                    }
                }

                // The lambda captures code and data after they are final, so it sees the same
                // outcome whenever the UI thread runs it.
                Action packAction = () =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("<unreadable script prefix>" + Public.String48 + "<unreadable script suffix>");
                    }
                };

                // Marshals the reply onto the form's UI thread, calling directly when already on
                // it.
                parentForm.InvokeOnUiThreadIfRequired(packAction);
            }
            catch (Exception ex)
            {
                LogHelper.Log("<unreadable log prefix>" + ex.ToString());
            }
        }

        /// <summary>
        /// A smaller variant that sends fewer entries through GetSystemSettings. The reply's data
        /// node is itself the parameter list, and no settings value is returned.
        /// </summary>
        private void GetSystemSettingsWithoutCptsResponse(IJavascriptCallback callback)
        {
            try
            {
                JObject data = new JObject();
                EnumErrorCode code;
                List<object> paramlist = new List<object>();
                paramlist.Add(new { M = "<unreadable 23>" });
                paramlist.Add(new { M = "<unreadable 24>" });
                paramlist.Add(new { M = "<unreadable 25>" });
                paramlist.Add(new { M = "<unreadable 26>" });
                paramlist.Add(new { M = "<unreadable 27>" });
                paramlist.Add(new { M = "<unreadable 28>" });
                paramlist.Add(new { M = "<unreadable 29>" });

                HttpResult result = GetSystemSettings(paramlist);
                JObject jsonResult = null;
                code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jsonResult = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jsonResult != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jsonResult["errorCode"]);
                        if (code == EnumErrorCode.success)
                        {
                            if (jsonResult["data"] != null)
                            {
                                // Unlike the first handler, data is converted to the list directly
                                // rather than read from a key inside it.
                                List<ParamItem> items = jsonResult["data"].ToObject<List<ParamItem>>();
                                data["<unreadable params key>"] = Consts.ParamsToJObject(items);
                            }
                            else
                            {
                                data["<unreadable params key>"] = null;
                            }
                        }
                    }
                }

                Action packAction = () =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("<unreadable script prefix>" + Public.String48 + "<unreadable script suffix>");
                    }
                };

                parentForm.InvokeOnUiThreadIfRequired(packAction);
            }
            catch (Exception ex)
            {
                // Only the exception text is logged. When the catch is reached before packAction
                // is handed over, the page receives neither the callback nor the script.
                LogHelper.Log("<unreadable log prefix>" + ex.ToString());
            }
        }
    }
}
