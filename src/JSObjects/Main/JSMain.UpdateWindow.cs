/*
 * Asks the server, on a background task, for the current and new Windows version numbers based on
 * the page's JSON, and reports back through a CefSharp JavaScript callback. The reply counts as
 * success only with HTTP 200, a JSON object body and a code equal to EnumErrorCode.success.
 * Exceptions are logged, and the callback is invoked from the finally block whether or not the
 * request succeeded.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        public void showUpdateWindow(string json, IJavascriptCallback callback)
        {
            // The work runs on the thread pool and is not awaited, so the method returns before
            // the HTTP post completes.
            Task.Run(async () =>
            {
                bool isSuccess = false;
                JObject result = null;
                try
                {
                    try
                    {
                        // Parsing here only screens out input that deserializes to null; the
                        // request body is deserialized again from the raw string.
                        JObject jobj = JsonConvert.DeserializeObject<JObject>(json);
                        if (jobj != null)
                        {
                            string url = Config.ServerURL + "/api/getVersionOfWindowsByCurrent";
                            HttpResult post = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                            if (post.StatusCode == HttpStatusCode.OK)
                            {
                                result = JsonConvert.DeserializeObject(post.Html) as JObject;
                                if (result != null)
                                {
                                    EnumErrorCode codeValue = (EnumErrorCode)CheckData.Check_Int(result["code"]);
                                    if (codeValue == EnumErrorCode.success)
                                    {
                                        isSuccess = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JSMain.showUpdateWindow:" + ex.ToString());
                    }
                }
                finally
                {
                    JObject jobError = new JObject();
                    // A success reply carries code 1 plus both version numbers from the server's
                    // data object; a failure reply carries only code 0.
                    if (isSuccess)
                    {
                        jobError["code"] = 1;
                        jobError["currentVersionNumber"] = result["data"]["currentVersionNumber"];
                        jobError["newVersionNumber"] = result["data"]["newVersionNumber"];
                    }
                    else
                    {
                        jobError["code"] = 0;
                    }
                    await callback.ExecuteAsync(JsonConvert.SerializeObject(jobError, Newtonsoft.Json.Formatting.None));
                    jobError = null;
                }
            });
        }
    }
}
