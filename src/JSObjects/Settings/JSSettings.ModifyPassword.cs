/*
 * Changes the signed-in user's password through the service named by the UploadU2uServiceUrl app
 * setting. On a background task it reads oldpwd and newpwd from the page JSON and MD5-hashes each
 * to lowercase hex. It wraps both with Global.Username in a MODIFYMYPWD envelope and posts it, and
 * the M field of the reply decides the outcome. The UI-thread step sits after the try, so it runs
 * even after an exception and then shows the failure alert.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Mi.Util;
using MiChatResources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Media;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void ModifyPassword(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                // success and jData are declared outside the try so the reply step below can read
                // them whether or not the request threw.
                var success = false;
                JObject jData = new JObject();
                try
                {
                    var dataJSON = JsonConvert.DeserializeObject(json) as JObject;
                    var oldpwd = CheckData.Check_String(dataJSON["oldpwd"]);
                    var newpwd = CheckData.Check_String(dataJSON["newpwd"]);
                    // A length other than 16 is only logged; the request still goes ahead with the
                    // values as given.
                    if (oldpwd.Length != 16 || newpwd.Length != 16) Code.Common.LogHelper.Log("old or new pwd length is not 16!");
                    string encryptNewPwd = Encryption.GetMD5(newpwd).ToLower();
                    var data = new JObject();
                    data["id"] = Global.Username;
                    data["oldPwd"] = Encryption.GetMD5(oldpwd).ToLower();
                    data["newPwd"] = encryptNewPwd;
                    var queryParam = new JObject();
                    queryParam["_METHOD"] = "MODIFYMYPWD";
                    queryParam["RES"] = "0";
                    queryParam["ERROR"] = "";
                    queryParam["DATA"] = data;
                    // The envelope is sent as a JSON string via HttpHelper.Post to
                    // /1/0/iapp/safety/user.do, not through HttpModule.HttpPost_WithAuth like the
                    // other settings calls.
                    var result = HttpHelper.Post(ConfigurationManager.AppSetting["UploadU2uServiceUrl"] + "/1/0/iapp/safety/user.do", JsonConvert.SerializeObject(queryParam));
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        var resultJSON = JsonConvert.DeserializeObject(result.Html) as JObject;
                        // An M of 58523 is the only success value. 58522 selects msg String23, any
                        // other value selects String24, and a non-200 status logs the response and
                        // selects String25.
                        var m = CheckData.Check_Int(resultJSON["M"]);
                        if (m == 58523)
                        {
                            success = true;
                        }
                        else if (m == 58522)
                        {
                            jData["msg"] = Res.Setting.String23;
                        }
                        else
                        {
                            jData["msg"] = Res.Setting.String24;
                        }
                    }
                    else
                    {
                        LogHelper.Log(string.Format("ResponseUrl:{0}", result.ResponseUrl));
                        LogHelper.Log(string.Format("StatusCode:{0}", result.StatusCode));
                        LogHelper.Log(string.Format("Html:{0}", result.Html));
                        jData["msg"] = Res.Setting.String25;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(ex.Message);
                    LogHelper.Log(ex.StackTrace);
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // Every failure shows the fixed String52 alert. On success, callback gets
                    // jData serialized compactly, which on that path holds no members and arrives
                    // as {}.
                    if (!success)
                    {
                        parentForm.ExecuteJavascript(string.Concat("alert(", JsonConvert.SerializeObject(Res.Setting.String52), ")"));
                        return;
                    }
                    parentForm.ExecuteJavascript(string.Concat(callback, "(", JsonConvert.SerializeObject(jData, Formatting.None), ")"));
                });
            });
        }

    }
}
