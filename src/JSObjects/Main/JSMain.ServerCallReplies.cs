/*
 * Carries server calls made from the browser page back to that page. Each call object posts its
 * JSON parameter to a path under Config.ServerURL and turns the response into a reply object. It
 * then queues the reply's Deliver on the parent form's UI thread. Deliver either passes the
 * response's data member to the page's JavaScript callback as compact JSON, or runs an error
 * script built around Public.String48. Calls and replies point at each other, so a reply reaches
 * the callback and the form through its request.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// Uses the same delivery logic as the other replies, but reaches the callback and the form
        /// through a PendingRequest and that request's own owner.
        /// </summary>
        private sealed class PendingReply
        {
            public EnumErrorCode code;
            public JObject jData;
            public PendingRequest owner;

            internal void Deliver()
            {
                if (code == EnumErrorCode.success)
                {
                    // Only the data member is sent, not the code: a response of {code: success,
                    // data: [1,2]} yields the string "[1,2]".
                    owner.callback.ExecuteAsync(JsonConvert.SerializeObject(jData["<data-key>"], Formatting.None));
                }
                else
                {
                    // On failure the callback is never invoked, so the page learns of the error
                    // only through this script.
                    owner.owner.parentForm.ExecuteJavascript("<error-script-prefix>" + Public.String48 + "<error-script-suffix>");
                }
            }
        }

        private sealed class FirstServerCall
        {
            public string param;
            public JSMain owner;
            public IJavascriptCallback callback;

            /// <summary>
            /// The HTTP post returns its result directly, so Run does not return until the server
            /// answers.
            /// </summary>
            internal void Run()
            {
                try
                {
                    FirstServerReply reply = new FirstServerReply();
                    reply.request = this;
                    string url = Config.ServerURL + "<first-request-path>";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    // These defaults mean that any status other than 200 leaves code as error and
                    // jData null, which sends Deliver down its error branch.
                    reply.code = EnumErrorCode.error;
                    reply.jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        reply.jData = JObject.Parse(result.Html);
                        if (reply.jData != null)
                        {
                            // The response's code member is cast to EnumErrorCode, and only a
                            // value equal to success lets the data reach the callback.
                            reply.code = (EnumErrorCode)CheckData.Check_Int(reply.jData["<code-key>"]);
                        }
                    }
                    // CefSharp's InvokeOnUiThreadIfRequired runs Deliver at once when already on
                    // the UI thread and marshals it there otherwise.
                    owner.parentForm.InvokeOnUiThreadIfRequired(new Action(reply.Deliver));
                }
                catch (Exception ex)
                {
                    // Any exception from the post or the parse stops Run before Deliver is queued,
                    // so neither the callback nor the error script runs.
                    LogHelper.Log("<first-request-error-prefix>" + ex.ToString());
                }
            }
        }

        private sealed class FirstServerReply
        {
            public EnumErrorCode code;
            public JObject jData;
            public FirstServerCall request;

            internal void Deliver()
            {
                if (code == EnumErrorCode.success)
                {
                    request.callback.ExecuteAsync(JsonConvert.SerializeObject(jData["<data-key>"], Formatting.None));
                }
                else
                {
                    request.owner.parentForm.ExecuteJavascript("<error-script-prefix>" + Public.String48 + "<error-script-suffix>");
                }
            }
        }

        /// <summary>
        /// Same flow as FirstServerCall, posting to a different path and pairing with
        /// SecondServerReply.
        /// </summary>
        private sealed class SecondServerCall
        {
            public string param;
            public JSMain owner;
            public IJavascriptCallback callback;

            internal void Run()
            {
                try
                {
                    SecondServerReply reply = new SecondServerReply();
                    reply.request = this;
                    string url = Config.ServerURL + "<second-request-path>";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    reply.code = EnumErrorCode.error;
                    reply.jData = null;
                    // A non-200 status skips parsing, leaving the error defaults set just above.
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        reply.jData = JObject.Parse(result.Html);
                        if (reply.jData != null)
                        {
                            reply.code = (EnumErrorCode)CheckData.Check_Int(reply.jData["<code-key>"]);
                        }
                    }
                    // The reply is queued whether the call succeeded or failed, so the page always
                    // hears back unless an exception was thrown.
                    owner.parentForm.InvokeOnUiThreadIfRequired(new Action(reply.Deliver));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("<second-request-error-prefix>" + ex.ToString());
                }
            }
        }

        private sealed class SecondServerReply
        {
            public EnumErrorCode code;
            public JObject jData;
            public SecondServerCall request;

            internal void Deliver()
            {
                if (code == EnumErrorCode.success)
                {
                    request.callback.ExecuteAsync(JsonConvert.SerializeObject(jData["<data-key>"], Formatting.None));
                }
                else
                {
                    // The same error script is used for every failed call, whatever code the
                    // server returned.
                    request.owner.parentForm.ExecuteJavascript("<error-script-prefix>" + Public.String48 + "<error-script-suffix>");
                }
            }
        }

        private sealed partial class atx
        {
            /// <summary>
            /// Holds the same three values as the call classes, with gel holding the JSMain.
            /// </summary>
            public string param;
            public JSMain gel;
            public IJavascriptCallback callback;
        }
    }
}
