/*
 * Serves the settings page of the embedded browser. Most public methods take a JSON string from
 * page script, post it with auth to `Config.ServerURL` plus a resource path, and answer by running
 * a JavaScript callback on `parentForm`. Each request is gated by `Base_CheckServerNetwork`. Edit,
 * key-change and save requests post on `Task.Run` or the thread pool and hop back to the UI thread
 * to call script, while the member-certify and agreement lookups post on the calling thread.
 * Saving flows from `SaveSettings` into `updateSettings`, which posts the body from
 * `getSettingJObject` and, on a success EC, refreshes `Config.LocalUserInfo` and then either
 * pushes settings back through `SetSettingsInfo` or logs in again. Exceptions are logged, not
 * rethrown.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        //保存资料修改
        public void EditUserInfo(String param)
        {
            //保存资料修改
            updateUserInfo(param);

            //更改昵称
            if (param.Trim() != Config.LocalUserInfo.NickName.Trim())
            {
                // This runs right after `updateUserInfo` returns, which is once its task has
                // started, so the rename does not wait for the save's outcome.
                new JSLogin().ModifyRTMName(param.Trim());
            }

        }

        //保存资料
        private void updateUserInfo(string param)
        {
            // Without network nothing is sent and the page gets no callback.
            if (CommonBaseFun.Base_CheckServerNetwork())
            {
                // The post runs off the UI thread, and the page hears back only through
                // `EditInfo_CallBack`.
                Task.Run(() =>
                {
                    String url = Config.ServerURL + Resources.Interface_EditUserSaleInfo;

                    HttpResult result = null;

                    try
                    {

                        // The incoming text is parsed into a JSON object first, so
                        // `HttpPost_WithAuth` receives a structured body rather than a raw string.
                        result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                        JObject jData = null;

                        // Only a 200 body is parsed. EC is not read here, so the page receives the
                        // response's `Data` member whatever its error code says.
                        Boolean requestIsSucceed = (result.StatusCode == HttpStatusCode.OK);

                        if (requestIsSucceed)
                        {
                            jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        }

                        // Script must run on the UI thread; this helper only marshals when called
                        // from another thread, as it is here.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            parentForm.ExecuteJavascript("EditInfo_CallBack("
                            + JsonConvert.SerializeObject(jData["Data"], Newtonsoft.Json.Formatting.None) + ");");
                        });

                    }
                    catch (Exception ex)
                    {
                        // A failure is only logged, so the page receives no callback at all.
                        LogHelper.Log("SetJSOb.updateUserInfo>>> " + ex.ToString());
                    }
                });
            }
        }

        //更改客户端密码
        public void ChangeClientKey(String param)
        {
            if (CommonBaseFun.Base_CheckServerNetwork())
            {
                Task.Run(() =>
                {
                    String url = Config.ServerURL + Resources.Interface_EditUserSaleInfo;
                    HttpResult result = null;

                    try
                    {

                        result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                        // Starts as error, so only an EC read from an OK response with an object
                        // body can turn the result into a success.
                        EnumErrorCode code = EnumErrorCode.error;

                        // A non-200 status leaves `code` at error, which selects the fail callback
                        // below.
                        Boolean requestIsSucceed = (result.StatusCode == HttpStatusCode.OK);

                        if (requestIsSucceed)
                        {
                            JObject json = JsonConvert.DeserializeObject(result.Html) as JObject;

                            if (json != null)
                            {
                                // `Check_Int` turns the EC token into an int, which is then cast
                                // to the enum. Only the value equal to `success` picks the succeed
                                // callback.
                                code = (EnumErrorCode)CheckData.Check_Int(json["EC"]);
                            }
                        }

                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            // The same callback names serve both outcomes; only the function and
                            // its message string differ.
                            parentForm.ExecuteJavascript(
                            code == EnumErrorCode.success ?
                                "ChangeClientKey_SaveSucceed('" + Setting.String51 + "');"
                                : "ChangeClientKey_SaveFail('" + Setting.String7 + "');"
                        );
                        });

                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JSSettings.ChangeClientKey>>>" + ex.ToString());
                    }
                });

                // This runs as soon as the task is started, without waiting for the post, so it
                // reaches the page independently of the result callback above.
                parentForm.Invoke((Action)(() =>
                {
                    parentForm.ExecuteJavascript(
                    Setting.String7
                    + "( '" + Setting.String49 + "');");
                }));
                    
            }
            else
            {
                // With no network nothing is posted, and only this message call reaches the page.
                parentForm.Invoke((Action)(() =>
                {
                    parentForm.ExecuteJavascript(
                    Setting.String7
                    + "( '" + Setting.String51 + "');");
                }));
                    
            }

        }

        //改密码
        public void ChangeLoginKey(String param)
        {
            if (CommonBaseFun.Base_CheckServerNetwork())
            {
                Task.Run(() =>
                {
                    String url = Config.ServerURL + Resources.Interface_EditUserSaleInfo;
                    HttpResult result = null;

                    try
                    {

                        // Uses the same endpoint and callback names as `ChangeClientKey`, but
                        // fails with `String52`, sends no immediate message, and does nothing when
                        // offline.
                        result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                        EnumErrorCode code = EnumErrorCode.error;

                        Boolean requestIsSucceed = (result.StatusCode == HttpStatusCode.OK);

                        if (requestIsSucceed)
                        {
                            JObject json = JsonConvert.DeserializeObject(result.Html) as JObject;

                            if (json != null)
                            {
                                code = (EnumErrorCode)CheckData.Check_Int(json["EC"]);
                            }
                        }

                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            parentForm.ExecuteJavascript(
                            code == EnumErrorCode.success ?
                                "ChangeClientKey_SaveSucceed('" + Setting.String51 + "');"
                                : "ChangeClientKey_SaveFail('" + Setting.String52 + "');"
                        );
                        });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JSSettings.ChangeLoginKey>>>" + ex.ToString());
                    }
                });
            }
        }

        //设置
        private void SetSettingsInfo(ref JObject jData)
        {
            // The current time in fixed-width `yyyy-MM-dd HH:mm:ss` form is compared ordinally
            // with the part of `UserNoExpire` before its first `'|'`. Because each field is
            // zero-padded and ordered largest unit first, string order matches time order. The
            // flag is true only when that stored time is still ahead and `BoolStr` also accepts
            // `UserNoExpire`.
            Boolean requestIsSucceed = (String.CompareOrdinal(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), CheckData.Check_String(Config.LocalUserInfo.UserNoExpire.Split('|')[0])) < 0 && BoolStr(Config.LocalUserInfo.UserNoExpire));
            // It receives the `isExpire` function entry. The block below runs when there is no
            // such entry or when the entry reads as true.
            String jSettingsInfo = String.Empty;
            //如果帐号没到期，或者为可用账号
            if (!Config.GClient.FunDictionary.TryGetValue(EnumFunType.isExpire, out jSettingsInfo) || CheckData.Check_Bool(jSettingsInfo))
            {
                JToken t = null;
                //如果协议中不包含聊天内容加密
                if (!jData.TryGetValue("SaveChat", out t))
                {
                    // `SaveChat` is only filled in when the page did not send it: "no" when
                    // `EncryptMsg` is present and true, otherwise "yes".
                    jData.Add("SaveChat", ((jData["EncryptMsg"] != null && CheckData.Check_Bool(jData["EncryptMsg"])) ? "no" : "yes"));
                }
                    

                //聊天颜色
                jData.Add("ChatFontColor", Config.GClient.ChatFontColor);
                // `JObject.Add` throws on a property that already exists. In that case the
                // exception ends this method and is logged by the `updateSettings` catch.
                jData.Add("ClientKey", Config.LocalUserInfo.ClientKey);
            }

            //是否到期
            jData.Add("isExpire", requestIsSucceed);

            //机器码
            jData.Add("CheckCode", LandaTix.Code.Verification.ClientVerification.CheckMachine());

            // Round-tripping through text yields the formatted JSON that becomes the argument to
            // the page's `getSettingsInfo`.
            String param = "getSettingsInfo(" + (Newtonsoft.Json.Linq.JObject.Parse(jData.ToString())).ToString() + ");";
            // `Invoke` blocks the thread-pool caller until the UI thread has run the script.
            parentForm.Invoke((Action)(() =>
            {
                parentForm.ExecuteJavascript(param);
            }));
            
        }

        //保存设置
        public void SaveSettings(String param)
        {
            // The page encodes '#' as "s-k-color", so colour values are restored before anything
            // else reads the text.
            param = param.Replace("s-k-color", "#");

            // The second ';'-separated segment is taken as the chat colour. Text with no ';'
            // throws `IndexOutOfRangeException` here, before any request is made.
            FSettings.ChatFontColor = CheckData.Check_String(param.Split(';')[1]);

            // `SaveChatStr` becomes "yes" when the text mentions SaveChat at all, otherwise
            // "none". No tip text is passed.
            updateSettings(param, Resources.Interface_WriteSetting, ((param.Contains("SaveChat")) ? "yes" : "none"), "");

        }

        //更新算设置
        private void updateSettings(String param, String url, String SaveChatStr, String tips)
        {
            if (CommonBaseFun.Base_CheckServerNetwork())
            {
                String saveWay = String.Empty;
                // Only the literal "NewSetting_Save" endpoint reads `SaveChat` from the parsed
                // settings, after "UserHead" is replaced by `Config.WebURL`. Other endpoints use
                // the `SaveChatStr` argument.
                if (url == "NewSetting_Save")
                {
                    //替换头像URL
                    JSettingsInfo jData = JsonConvert.DeserializeObject<JSettingsInfo>(param.Replace("UserHead", Config.WebURL));
                    saveWay = jData.SaveChat;
                }
                else
                {
                    saveWay = SaveChatStr;
                }

                String chatKey = Config.LocalUserInfo.ClientKey;

                // The lookup may set `chatKey` through ref, but the lines below replace it with
                // the first row's `ClientKey`, or with an empty string when there is no row or the
                // value is empty.
                DataTable dt = ChatResourcesModule.GetChatSecretKey_FromSetting(Config.LocalUserInfo.UserNo, saveWay, ref chatKey);

                if (dt.Rows.Count > 0 && CheckData.Check_String(dt.Rows[0]["ClientKey"]) != "")
                {
                    chatKey = CheckData.Check_String(dt.Rows[0]["ClientKey"]);
                }
                else
                {
                    chatKey = "";
                }
                

                // The request body is built here, on the calling thread, before the post is
                // queued.
                JObject jData1 = getSettingJObject(param, url, SaveChatStr, tips);


                // The post and everything after it run on a pool thread, so every script call from
                // here uses the blocking `Invoke`.
                ThreadPool.QueueUserWorkItem(cb =>
                {
                    String _url = Config.ServerURL + url;

                    HttpResult result = null;

                    try
                    {

                        result = HttpModule.HttpPost_WithAuth(_url, jData1);

                        JObject json = JsonConvert.DeserializeObject(result.Html) as JObject;

                        Boolean requestIsSucceed = (result.StatusCode == HttpStatusCode.OK);

                        // EC is read whatever the HTTP status is. `requestIsSucceed` does not
                        // affect the branch taken.
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(json["EC"]);

                        if (code == EnumErrorCode.success)
                        {
                            // Server-returned user data is merged into the local profile before
                            // any follow-up that reads `Config.LocalUserInfo`.
                            Config.EditLocalUserInfo(json);
                            Config.LocalUserInfo = Config.LocalUserInfo;

                            // Saves to the write-setting endpoint echo the page's own text back as
                            // settings, while other endpoints trigger a fresh login.
                            if (url == Resources.Interface_WriteSetting)
                            {
                                JObject jData2 = JsonConvert.DeserializeObject(param) as JObject;
                                SetSettingsInfo(ref jData2);
                            }

                            else
                            {

                                // The page is told only when the login returns `login_success`.
                                // `isSaveChat` from the request body is sent as 1 or 0.
                                EnumLoginResult cc = new JSLogin().LoginServer(Config.LocalUserInfo.UserNo, Config.LocalUserInfo.NickName);
                                if (cc == EnumLoginResult.login_success)
                                {
                                    parentForm.Invoke((Action)(() =>
                                    {
                                        parentForm.ExecuteJavascript(
                                           "Setting_Save_CallBack(" + ((Boolean)jData1["isSaveChat"] ? 1 : 0) + ");");
                                    }));


                                }
                            }
                        }
                        else
                        {
                            // Any EC other than success reports failure with `String50`.
                            parentForm.Invoke((Action)(() =>
                            {
                                parentForm.ExecuteJavascript(
                                    Setting.String7
                                    + "('" + Setting.String50 + "');");
                            }));
                        }

                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JSSettings.SaveSettingsInfo>>>" + ex.ToString());
                    }

                });
            }
            else
            {
                // With no network nothing is posted, and only this message reaches the page.
                parentForm.Invoke((Action)(() =>
                {
                    parentForm.ExecuteJavascript(
                    Setting.String7
                    + "('" + Setting.String51 + "');");
                }));
            }
        }

        //新设置保存
        public void SaveNewSettings(String param)
        {
            // New-style saves take the same path as `SaveSettings`.
            SaveSettings(param);
        }

        //获取商务会员认证信息
        public void GetConfirmMemberInfo()
        {
            // Unlike the save methods, the post here runs synchronously on the calling thread.
            if (CommonBaseFun.Base_CheckServerNetwork())
            {
                String url = Config.ServerURL + Resources.Interface_BusinessVipCertify;

                HttpResult result = null;

                try
                {

                    result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject("{}"));

                    JObject json = JsonConvert.DeserializeObject(result.Html) as JObject;

                    // The code is parsed but not used to choose anything; the page receives the
                    // whole response object.
                    EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(json["EC"]);
                    parentForm.Invoke((Action)(() =>
                    {
                        parentForm.ExecuteJavascript(

                    "GetBusinessVipCertify_CallBack(" + JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.None) + ");");
                    }));
                        

                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.GetConfirmMemberInfo>>>" + ex.ToString());
                }
            }
        }

        //获取协议内容
        public void GetUserAgreement()
        {
            updateAgreement(Resources.Interface_GetUserProtocol, "getUserAgreementCallBack");


        }
        public void GetVipAgreement()
        {
            updateAgreement(Resources.Interface_VipPromise, "GetVipAgreement_CallBack");
        }
        /// <summary>
        /// Shared by both agreement lookups. Only the endpoint and the page callback name differ.
        /// </summary>
        private void updateAgreement(string url, string callBack)
        {
            if (CommonBaseFun.Base_CheckServerNetwork())
            {
                String _url = Config.ServerURL + url;

                HttpResult result = null;

                try
                {

                    // Deserializing "{}" gives an empty object, so the request carries no fields.
                    result = HttpModule.HttpPost_WithAuth(_url, JsonConvert.DeserializeObject("{}"));

                    JObject json = JsonConvert.DeserializeObject(result.Html) as JObject;

                    EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(json["EC"]);

                    parentForm.Invoke((Action)(() =>
                    {
                        parentForm.ExecuteJavascript(
                        callBack
                        + "(" + JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.None) + ");");
                    }));
                        

                }
                catch (Exception ex)
                {
                    // The log tag is the same as `GetConfirmMemberInfo`'s, so log entries from the
                    // two methods look alike.
                    LogHelper.Log("JSSettings.GetConfirmMemberInfo>>>" + ex.ToString());
                }
            }
        }
    }
}
