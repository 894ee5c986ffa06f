/*
 * Exposes methods that the settings web page calls through CefSharp to manage quick-reply groups
 * and entries, pick files from disk, and relay operator and role actions to another script. Most
 * quick-reply methods move onto the UI thread with DispatchUI, parse the JSON argument with
 * JSONHelper into a dictionary, and hand CefTool.RunPromise the callback plus a function whose
 * anonymous return object is the reply data. Changes are stored through SettingsManager.instance,
 * and several then queue a UserSetting category reload. Export, import and the file pickers
 * instead block on parentForm.Invoke and answer the callback themselves. The operator and role
 * methods take no callback and pass their string parameter through WASettingView.
 */
using CefSharp;
using CefSharp.WinForms;
using Mi.Common;
using LandaTix.Code;
using LandaTix.Code.Cache;
using LandaTix.Code.Managers;
using LandaTix.Forms;
using MiChatResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 所有页面的JS对象
    /// </summary>
    public partial class JSSettings
    {
        #region 快捷回复
        //群组列表
        public void fastreplyUpdGroups(IJavascriptCallback callback, string json)
        {
            // The JSON must map "GroupId" and "SortNum" to integers, e.g.
            // {"GroupId":3,"SortNum":2}. A missing key or a non-integer value throws inside the
            // RunPromise function, so no success object is built.
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    var jsonInfo = JSONHelper.FromJson<Dictionary<string, int>>(json);
                    int newCatgoryId;
                    SettingsManager.instance.UpdateFastReplyGroup(jsonInfo["GroupId"], jsonInfo["SortNum"], out newCatgoryId);
                    // The group id that came in is sent back next to the id set through the out
                    // parameter, so the page can match its old entry to the new category id, e.g.
                    // srcGroupId 3 with the new id.
                    return new { srcGroupId = jsonInfo["GroupId"], newCatgoryId = newCatgoryId, code = 0 };
                });
            });
        }
        public void fastreplyDelGroups(IJavascriptCallback callback, string json)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    var jsonDic = JSONHelper.FromJson<Dictionary<string, string>>(json);
                    // The deletion is handed to DispatchUI instead of being called here. Its
                    // outcome does not affect the reply, which is always status 1 once the JSON
                    // parses and has a "groupId" key.
                    DispatchUI(() =>// 抛到UI线程里面去
                    {
                        SettingsManager.instance.DeleteFastReplyGroup(jsonDic["groupId"]);
                    });
                    return new { status = 1 };
                });
            });
        }
        public void swapSeq(IJavascriptCallback callback, string json)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    var jsonDic = JSONHelper.FromJson<Dictionary<string, string>>(json);
                    // Both ids are read as strings and passed to SettingsManager. The sort list it
                    // returns is echoed to the page as sortlist.
                    var newSort = SettingsManager.instance.ChangeFastReplyGroupSort(jsonDic["currId"], jsonDic["targetId"]);
                    DispatchUI(() =>// 抛到UI线程里面去
                    {
                        // After the order change, a category reload on the UI thread is queued
                        // with the sizes from CloudManager.GetCateSizes, passed as both arguments.
                        UserSetting.instance.FastReplyReloadSelfCatgory(CloudManager.GetCateSizes(),CloudManager.GetCateSizes());
                    });
                    return new { status = 1, sortlist = newSort };
                });
            });
        }
        #endregion
        #region 快捷回复设置
        public void fastReplyLoad(IJavascriptCallback callback, string json)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    // state is always 1. Only an exception from LoadFastReply keeps this reply
                    // from being built.
                    return new { data = SettingsManager.instance.LoadFastReply(), state = 1 };
                });
            });
        }
        //最后一个删除时，删除分组
        public void delAllFastReply(IJavascriptCallback callback, string json)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    // Parsing into Dictionary<string, int> means every value in the JSON must be
                    // an integer, not only "catagoryid", e.g. {"catagoryid":5} removes all replies
                    // of category 5.
                    var jsonInfo = JSONHelper.FromJson<Dictionary<string, int>>(json);
                    int grapid = jsonInfo["catagoryid"];
                    SettingsManager.instance.DelAllFastReply(grapid);
                    return new { state = 1 };
                });
            });
        }
       
        public void swapSeqReply(IJavascriptCallback callback, string json)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    var positionJson = JSONHelper.FromJson<Dictionary<string, string>>(json);
                    // The whole position dictionary from the page goes to ChangeFastReplySort
                    // unchanged. The dictionary it returns is sent back as position.
                    Dictionary<string, object> position = SettingsManager.instance.ChangeFastReplySort(positionJson);
                    return new { position = position, state = 1 };
                });
            });
        }
        public void exportReply(IJavascriptCallback callback, string json)
        {
            try
            {
                // Invoke runs the CSV export on the form's thread and waits for it to finish. An
                // exception thrown there comes back through Invoke and is only logged, so the
                // callback may never be answered by this method.
                parentForm.Invoke(new System.Action(() =>
                {
                    var csv = new CSV(parentForm, callback, json);
                    csv.export();
                }));
            }
            catch (Exception ex)
            {
                DebugTool.LogError("导入文件出错" + ex.ToString());
            }
        }
        public void importReply(IJavascriptCallback callback, string json)
        {
            // Unlike exportReply, no try/catch surrounds this call, so an exception from the CSV
            // import reaches the caller.
            parentForm.Invoke(new System.Action(() =>
            {
                var csv = new CSV(parentForm, callback, json);
                csv.import();
            }));
        }
        public void editFastReply(IJavascriptCallback callback, string json)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    var jsonInfo = JSONHelper.FromJson<Dictionary<string, string>>(json);
                    // Every key used below must be present. replyId, isVoice, voiceLength and
                    // shortcut must be numeric strings, or long.Parse or int.Parse throws, e.g.
                    // "isVoice":"yes".
                    long replyId=long.Parse(jsonInfo["replyId"]);
                    SettingsManager.instance.UpdateFastReply(replyId, jsonInfo["title"], jsonInfo["content"], jsonInfo["thumb"], int.Parse(jsonInfo["isVoice"]), jsonInfo["voicepath"], int.Parse(jsonInfo["voiceLength"]), int.Parse(jsonInfo["shortcut"]));
                    return new { state = 1 };
                 });
            });
        }
        public void deleteFastReply(IJavascriptCallback callback, string json)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    var jsonInfo = JSONHelper.FromJson<Dictionary<string, string>>(json);
                    long replyId = long.Parse(jsonInfo["replyId"]);
                    // The reply is deleted first and the category reload is queued afterwards, so
                    // the reload sees the list without it.
                    SettingsManager.instance.DeleteFastReply(replyId);
                    DispatchUI(() =>// 抛到UI线程里面去
                    {
                        UserSetting.instance.FastReplyReloadSelfCatgory(CloudManager.GetCateSizes(), CloudManager.GetCateSizes());
                    });
                    return new { state = 1 };
                 }); 
            });
        }
        public void addFastReply(IJavascriptCallback callback, string json)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                CefTool.RunPromise(callback, () =>
                {
                    // Only keys the page sent are copied. "voiceFile" is stored under "voicepath".
                    // isVoice, shortcut and personal become ints, while voiceLength stays a
                    // string. For example, {"title":"Hi","shortcut":"1"} gives ps = {title:"Hi",
                    // shortcut:1}.
                    Dictionary<string, object> ps = new Dictionary<string, object>();
                    var jsonInfo = JSONHelper.FromJson<Dictionary<string, string>>(json);
                    if (jsonInfo.ContainsKey("title"))
                        ps.Add("title", jsonInfo["title"]);
                    if (jsonInfo.ContainsKey("content"))
                        ps.Add("content", jsonInfo["content"]);
                    if (jsonInfo.ContainsKey("catagoryid"))
                        ps.Add("catagoryid", jsonInfo["catagoryid"]);
                    if (jsonInfo.ContainsKey("thumb"))
                        ps.Add("thumb", jsonInfo["thumb"]);
                    if (jsonInfo.ContainsKey("isVoice"))
                        ps.Add("isVoice", int.Parse(jsonInfo["isVoice"]));
                    if (jsonInfo.ContainsKey("voiceFile"))
                        ps.Add("voicepath", jsonInfo["voiceFile"]);
                    if (jsonInfo.ContainsKey("voiceLength"))
                        ps.Add("voiceLength", jsonInfo["voiceLength"]);
                    if (jsonInfo.ContainsKey("shortcut"))
                        ps.Add("shortcut", int.Parse(jsonInfo["shortcut"]));
                    if (jsonInfo.ContainsKey("personal"))
                        ps.Add("personal", int.Parse(jsonInfo["personal"]));
                    // AddFastReply returns the new reply's id, which goes back to the page as
                    // replyId so it can address the entry later.
                    long replyId = SettingsManager.instance.AddFastReply(ps);
                    DispatchUI(() =>// 抛到UI线程里面去
                    {
                        UserSetting.instance.FastReplyReloadSelfCatgory(CloudManager.GetCateSizes(), CloudManager.GetCateSizes());
                    });
                    return new { replyId = replyId, state = 1 };
                });
            });
        }
        public void fastreplyUploadImage(IJavascriptCallback callback, int istmp=1, int thumb=0)
        {
            // Invoke blocks the calling thread until the dialog closes, because the dialog must be
            // shown from the form's thread.
            parentForm.Invoke(new System.Action(() =>
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Multiselect = false;
                    // Only .jpg, .gif, .png and .bmp files are offered.
                    ofd.Filter = "Images and Files(*.jpg;*.gif;*.png;*.bmp;)|*.jpg;*.gif;*.png;*.bmp;";
                    ofd.RestoreDirectory = true;
                    // The callback gets state "200" with data.Path set to the chosen file. For any
                    // other dialog result, such as Cancel, it gets "201" with no data.
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        CefTool.CallBack(callback, new
                        {
                            data = new { Path = ofd.FileName },
                            state = "200"
                        });
                    }
                    else
                    {
                        CefTool.CallBack(callback, new
                        {
                            state = "201"
                        });
                    }
                }
            }));
        }
        public void fastreplyUploadVoice(IJavascriptCallback callback, int istmp=1, int playlength=0)
        {
            // Same flow as the image picker: "200" with the path when OK, "201" otherwise.
            parentForm.Invoke(new System.Action(() =>
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Multiselect = false;
                    // Only .wav files are offered.
                    ofd.Filter = "Voice files(*.wav)|*.wav;";
                    ofd.RestoreDirectory = true;
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        CefTool.CallBack(callback, new
                        {
                            data=new { Path= ofd.FileName },
                            state="200"
                        });
                    }
                    else
                    {
                        CefTool.CallBack(callback, new
                        {
                            state="201"
                        });
                    }

                }
            }));
        }
        public void fastreplyUploadFile(IJavascriptCallback callback, int istmp=1)
        {
            // Same flow as the other pickers, but any file type can be chosen.
            parentForm.Invoke(new System.Action(() =>
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Multiselect = false;
                    ofd.Filter = "Files(*.*)|*.*;";
                    ofd.RestoreDirectory = true;
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        CefTool.CallBack(callback, new
                        {
                            data = new { Path = ofd.FileName },
                            state = "200"
                        });
                    }
                    else
                    {
                        CefTool.CallBack(callback, new
                        {
                            state = "201"
                        });
                    }
                }
            }));
        }
        #endregion
        #region 运营组
        public void operatorsReady()
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                // Passes "operators" to childBrowser on the settings view, on the UI thread.
                parentForm.WASettingView.childBrowser("operators");
             });
        }
        public void oprsGetGroups()
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                // Called without a parameter, unlike the other operator relays below.
                parentForm.WASettingView.callJsFunction("operatorSettigns.GetGroups");
            });
        }
        public void oprsGetOperators(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                // The param string is passed through unparsed. The C# side neither reads nor
                // checks it.
                parentForm.WASettingView.callJsFunction("operatorSettigns.GetOperators", param);
            });
        }
        public void oprsAddGroup(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                parentForm.WASettingView.callJsFunction("operatorSettigns.AddGroup", param);
            });
        }
        public void oprsUpdateGroup(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                parentForm.WASettingView.callJsFunction("operatorSettigns.UpdateGroup", param);
            });
        }
        public void oprsDelGroup(string param)
        {
           
            DispatchUI(() =>// 抛到UI线程里面去
            {
                parentForm.WASettingView.callJsFunction("operatorSettigns.DelGroup", param);
            });
        }
        public void oprsAddOperator(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                parentForm.WASettingView.callJsFunction("operatorSettigns.AddOperator", param);
            });
        }
        public void oprsUpdateOperator(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                parentForm.WASettingView.callJsFunction("operatorSettigns.UpdateOperator", param);
            });
        }
        public void oprsDelOperator(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                parentForm.WASettingView.callJsFunction("operatorSettigns.DelOperator", param);
            });
        }

        public void oprsUpdatePwd(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                // This relay targets roleSettigns rather than operatorSettigns.
                parentForm.WASettingView.callJsFunction("roleSettigns.UpdatePassword", param);
            });
        }
        public void oprsForceLogout(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                parentForm.WASettingView.callJsFunction("oroleSettigns.ForceLogout", param);
            });
        }
        public void oprGetOpr(string param)
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                // Forwards to rolesSettings.GetRoles with the parameter unchanged.
                parentForm.WASettingView.callJsFunction("rolesSettings.GetRoles", param);
            });
        }
        #endregion
        #region 角色
        public void rolesReady()
        {
            DispatchUI(() =>// 抛到UI线程里面去
            {
                // Passes "roles" to childBrowser on the UI thread, the same way operatorsReady
                // passes "operators".
                parentForm.WASettingView.childBrowser("roles");
            });
        }
        #endregion
    }
}
