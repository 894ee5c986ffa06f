/*
 * Sends settings requests to the server as authenticated HTTP POSTs and reports each outcome back
 * to the embedded page. Each Post object carries a JSON text parameter, its owning JSSettings and
 * a JavaScript callback. Its Run method posts, parses the reply into a paired Result object, and
 * queues that result's ShowResult on the owner's parent form UI thread. ShowResult then hands part
 * of the reply to the callback on success, or runs a failure script built from a resource string
 * on the form.
 */
using System;
using System.Net;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        private sealed partial class FirstPost
        {
        }

        /// <summary>
        /// Keeps a reference back to its FirstPost so ShowResult can reach the callback and the
        /// owning settings object.
        /// </summary>
        private sealed class FirstPostResult
        {
            public EnumErrorCode code;
            public JObject jData;
            public FirstPost outer;

            internal void ShowResult()
            {
                // Any code other than success, including unknown numeric values cast into the
                // enum, takes the failure script branch.
                if (code == EnumErrorCode.success)
                {
                    outer.jscb.ExecuteAsync(jData[""].ToString());
                }
                else
                {
                    outer.owner.parentForm.ExecuteJavascript("" + LandaTix.Res.Setting.String1 + "");
                }
            }
        }

        /// <summary>
        /// A Run call makes one blocking HTTP round trip, and the outcome is delivered through the
        /// UI thread rather than returned.
        /// </summary>
        private sealed class SecondPost
        {
            public string param;
            public JSSettings owner;
            public IJavascriptCallback jscb;

            internal void Run()
            {
                try
                {
                    SecondPostResult result = new SecondPostResult();
                    result.outer = this;
                    string url = Config.ServerURL + "";
                    HttpResult response = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // Defaults mean a non-OK status or a body that is not a JSON object ends in
                    // the failure script; for example, a 500 reply leaves code as error.
                    result.code = EnumErrorCode.error;
                    result.jData = null;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // The as cast yields null for a JSON array or primitive, while a body that
                        // is not valid JSON throws and lands in the catch below.
                        result.jData = JsonConvert.DeserializeObject(response.Html) as JObject;
                        if (result.jData != null)
                        {
                            result.code = (EnumErrorCode)CheckData.Check_Int(result.jData[""]);
                        }
                    }
                    // ShowResult touches the browser callback and the form, so it must run on the
                    // UI thread; the call runs it inline when already there.
                    owner.parentForm.InvokeOnUiThreadIfRequired(new Action(result.ShowResult));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("" + ex.ToString());
                }
            }
        }

        private sealed class SecondPostResult
        {
            public EnumErrorCode code;
            public JObject jData;
            public SecondPost outer;

            internal void ShowResult()
            {
                // Success can only come from a parsed object, so jData is non-null whenever this
                // branch runs.
                if (code == EnumErrorCode.success)
                {
                    outer.jscb.ExecuteAsync(jData[""].ToString());
                }
                else
                {
                    outer.owner.parentForm.ExecuteJavascript("" + LandaTix.Res.Setting.String1 + "");
                }
            }
        }

        /// <summary>
        /// Follows the same post, parse and marshal sequence as SecondPost, paired with
        /// ThirdPostResult.
        /// </summary>
        private sealed class ThirdPost
        {
            public string param;
            public JSSettings owner;
            public IJavascriptCallback jscb;

            internal void Run()
            {
                try
                {
                    ThirdPostResult result = new ThirdPostResult();
                    result.outer = this;
                    string url = Config.ServerURL + "";
                    HttpResult response = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    result.code = EnumErrorCode.error;
                    result.jData = null;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        result.jData = JsonConvert.DeserializeObject(response.Html) as JObject;
                        if (result.jData != null)
                        {
                            result.code = (EnumErrorCode)CheckData.Check_Int(result.jData[""]);
                        }
                    }
                    owner.parentForm.InvokeOnUiThreadIfRequired(new Action(result.ShowResult));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("" + ex.ToString());
                }
            }
        }

        private sealed class ThirdPostResult
        {
            public EnumErrorCode code;
            public JObject jData;
            public ThirdPost outer;

            internal void ShowResult()
            {
                // As in SecondPostResult, success implies a non-null jData, because code is only
                // read after a successful parse.
                if (code == EnumErrorCode.success)
                {
                    outer.jscb.ExecuteAsync(jData[""].ToString());
                }
                else
                {
                    outer.owner.parentForm.ExecuteJavascript("" + LandaTix.Res.Setting.String1 + "");
                }
            }
        }

        private sealed partial class ahf
        {
            public string param;
            public JSSettings owner;
        }
    }
}
