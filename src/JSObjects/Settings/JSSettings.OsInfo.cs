/*
 * Answers an options request from the embedded browser page. It parses the JSON payload, chooses
 * an action by its integer "type" and reports results by running JavaScript in the parent settings
 * form. Types 1, 3 and 5 answer from local Windows queries. Type 2 posts a machine hash to a
 * configured address and forwards the first entry of the returned "version" array. A final step
 * calls either the caller-named callback or an error callback.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using Microsoft.Win32;
using LandaTix.Code.Common;
using LandaTix.Code.JSObjects.OSx64Settings;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void OsInfo(string json, string callback)
        {
            // Only cases that finish their work set this. Unknown types fall through to default,
            // leave it false and get the error callback with Setting.String52.
            bool success = false;
            // Runs outside the try, so malformed JSON is not caught here. A payload that is not an
            // object yields null, and the indexer below then throws inside the try.
            JObject jData = JsonConvert.DeserializeObject(json) as JObject;
            try
            {             
                int type = CheckData.Check_Int(jData["type"]);
                switch (type)
                {
                    case 1:
                        string Level = GetWindows.GetOs();
                        ((FSettings)parentForm).ExecuteJavascript("OsInfoCallBack("+JsonConvert.SerializeObject(new { OsVer = Level, Type = 1}) + ")");
                        success = true;
                        break;
                    case 2:

                        var httpresult = Mi.Common.HttpLinqHelper.Post(Config.DOWN_NEW,"guid="+GatherMachineInfo.GetMD5HashFromFile());
                        if (httpresult.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            dynamic data = JsonConvert.DeserializeObject(httpresult.Html);
                            var nVersion = data.code.version;
                            
                            dynamic iEvent = data.version[0];
                            string jData1 = JsonConvert.SerializeObject(iEvent);

                            // Round-trips the dynamic entry through text to get a JObject, so a
                            // "Type" of 2 can be added beside the server's fields.
                            JObject iEvent1 = JObject.Parse(jData1);
                            iEvent1.Add("Type", 2);
                            
                            ((FSettings)parentForm).ExecuteJavascript("OsInfoCallBack(" + JsonConvert.SerializeObject(iEvent1) + ")");
                            success = true;
                        }
                        else
                            ((FSettings)parentForm).ExecuteJavascript("OsInfoErrCallBack();");
                        break;
                    case 3:
                        ((FSettings)parentForm).ExecuteJavascript("OsInfoCallBack(" + JsonConvert.SerializeObject(new { MediaPlay = GetWindows.NowPlaying(), Type = 3 }) + ")");
                        success = true;
                        break;
                    case 5:
                        // For example, "6.1 7601" splits to "6.1", then to ["6","1"], giving ver
                        // 2. "10.0 ..." gives 1, and any major other than 6 or 10 gives 6.
                        string[] os = GetWindows.GetOs().Split(' ');
                        os = os[0].Split(new char[] { '.' });
                        int ver = 0;

                        if (os[0] == "10")
                                ver = 1;
                        else if (os[0] == "6")
                        {
                            if (os[1] == "1")
                                ver = 2;
                            else if (os[1] == "2")
                                ver = 3;
                            else if (os[1] == "3")
                                ver = 4;
                            else
                                ver = 5;
                        }
                        else
                            ver = 6;

                        ((FSettings)parentForm).ExecuteJavascript("OsInfoCallBack(" + JsonConvert.SerializeObject(new { OsVer = ver, Type = 4  }) + ")");
                        success = true;
                        break;
                    default:
                        break;
                }

                ((FSettings)parentForm).InvokeOnUiThreadIfRequired(() =>
                {
                    // Runs on the UI thread and passes the original "type" token, compacted, to
                    // the callback, e.g. callback(5).
                    if (success)
                        ((FSettings)parentForm).ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["type"], Formatting.None) + ")");
                    else
                        ((FSettings)parentForm).ExecuteJavascript("OsInfoErrCallBack('" + Setting.String52 + "');");
                });
            }
            catch (Exception ex)
            {
                ((FSettings)parentForm).ExecuteJavascript("OsInfoErrCallBack();");
                // Only the exception message is logged; the page gets the error callback without
                // text.
                LogHelper.Log(ex.Message);
            }
        }
    }
}
