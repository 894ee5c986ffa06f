/*
 * Four JavaScript-callable methods forward a JSON string from the page to a server endpoint as an
 * authenticated POST, and each targets its own path from the string table. Each reads the integer
 * "code" field of the JSON reply and maps it to EnumErrorCode. On success it calls the page's
 * callback with no arguments. Otherwise it runs a script on the parent form. Any exception is
 * logged with a method-specific prefix, and in that case the page gets neither a callback nor a
 * script.
 */
#pragma warning disable SA1315, RCS1021, CS1573, CA1056, CA1308, IDE1006
namespace LandaTix.Code.JSObjects.Main
{
    using System;
    using System.Net;
    using System.Windows.Forms;
    using CefSharp;
    using CefSharp.WinForms.Internals;
    using LandaTix.Code.Common;
    using LandaTix.Code.Enums;
    using LandaTix.Forms;
    using LandaTix.Res;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class JSMain
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void saveUserConfig(string param, IJavascriptCallback callback)
        {
            try
            {
                // The endpoint is the configured server root plus a path fetched from the string
                // table by number.
                string url = Config.ServerURL + StringTable.Get(10466);
                // The page's JSON text is parsed into a JSON object graph before posting.
                // Malformed text throws here and goes straight to the catch.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // The result starts as error, so a non-200 status, a reply that is not a JSON
                // object, or a missing reply all lead to the failure branch.
                var code = EnumErrorCode.error;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The "as" cast yields null for a valid JSON array or scalar reply, and that
                    // case keeps the error code.
                    Newtonsoft.Json.Linq.JObject ack = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (ack != null)
                    {
                        // Any integer is cast to the enum, and only the value equal to success
                        // counts as success below.
                        code = (EnumErrorCode)CheckData.Check_Int(ack["code"]);
                    }
                }

                // The callback and the script both run on the form's UI thread, whether or not the
                // caller is already on it.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The callback receives no data, so its invocation is the only success
                        // signal the page gets.
                        callback.ExecuteAsync();
                    }
                    else
                    {
                        // Every non-success code, including an HTTP failure, produces the same
                        // script, built from two string-table fragments around a setting value.
                        parentForm.ExecuteJavascript(StringTable.Get(55566) + Setting.String52 + StringTable.Get(19316));
                    }
                });
            }
            catch (Exception ex)
            {
                // Logged only. The callback is not invoked and no script runs, so the page sees no
                // response at all.
                LogHelper.Log(StringTable.Get(10443) + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void saveAppConfig(string param, IJavascriptCallback callback)
        {
            try
            {
                // Same flow as saveUserConfig, with a different endpoint path.
                string url = Config.ServerURL + StringTable.Get(157698);
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                var code = EnumErrorCode.error;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Newtonsoft.Json.Linq.JObject ack = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (ack != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(ack["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync();
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(StringTable.Get(55566) + Setting.String52 + StringTable.Get(19316));
                    }
                });
            }
            catch (Exception ex)
            {
                // The log prefix differs from the other methods, which lets log entries show which
                // call failed.
                LogHelper.Log(StringTable.Get(157734) + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void delKeywordNotify(string param, IJavascriptCallback callback)
        {
            try
            {
                // Same flow as saveUserConfig, posting to this method's own endpoint.
                string url = Config.ServerURL + StringTable.Get(157782);
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                var code = EnumErrorCode.error;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Newtonsoft.Json.Linq.JObject ack = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (ack != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(ack["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync();
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(StringTable.Get(55566) + Setting.String52 + StringTable.Get(19316));
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(StringTable.Get(157830) + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void delKeyword(string param, IJavascriptCallback callback)
        {
            try
            {
                // Same flow as saveUserConfig, posting to this method's own endpoint.
                string url = Config.ServerURL + StringTable.Get(157890);
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                var code = EnumErrorCode.error;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Newtonsoft.Json.Linq.JObject ack = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (ack != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(ack["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync();
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(StringTable.Get(55566) + Setting.String52 + StringTable.Get(19316));
                    }
                });
            }
            catch (Exception ex)
            {
                // The failure path matches the other methods: the exception is logged and the page
                // gets no reply.
                LogHelper.Log(StringTable.Get(157924) + ex.ToString());
            }
        }
    }
}
