/*
 * Nested task objects each hold the data for one update to the form's embedded page, and when run
 * they push that data into a script call through the owning form. The assisted task looks up a
 * word list in a temporary cache keyed by the MD5 of its content. On a cache miss it fetches the
 * list from the server and caches a successful reply. The other tasks serialize a sync snapshot, a
 * message item, a raw object or an operator entry directly. Each script string is a prefix, then
 * the JSON, then a shared closing fragment.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Notice;
using Mi.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;

namespace LandaTix.Forms
{
    public partial class FMain : UIForm
    {
        private sealed partial class RoboAssistedTask
        {
            /// <summary>
            /// Every exception is caught and logged, so a failed request or a malformed reply
            /// leaves the page unchanged.
            /// </summary>
            internal void Run()
            {
                try
                {
                    var key = Encryption.GetMD5(content);
                    var words = TempCacheManager.Get<List<string>>(key);
                    if (words == null)
                    {
                        // This runs only on a cache miss, and the post sends the content together
                        // with the integer 5.
                        var url = Config.ServerURL + EncodedStrings.Get(101466);
                        var result = HttpModule.HttpPost_WithAuth(url, new PostData<string, int>(content, 5));
                        if (result.StatusCode == HttpStatusCode.OK)
                        {
                            var json = JsonConvert.DeserializeObject(result.Html) as JObject;
                            if (json != null)
                            {
                                var code = (EnumErrorCode)CheckData.Check_Int(json[EncodedStrings.Get(11262)]);
                                // The reply must report success and also a positive value in a
                                // count field before its word list is read; otherwise words stays
                                // null and nothing is sent.
                                if (code == EnumErrorCode.success &&
                                    CheckData.Check_Int(json[EncodedStrings.Get(11286)][EncodedStrings.Get(42756)]) > 0)
                                {
                                    words = JsonConvert.DeserializeObject<List<string>>(
                                        json[EncodedStrings.Get(11286)][EncodedStrings.Get(101506)].ToString());
                                    // The list is cached with a lifetime argument of 10, so
                                    // identical content within that lifetime reuses it without a
                                    // request.
                                    TempCacheManager.Set(key, words, 10);
                                }
                            }
                        }
                    }

                    // An empty list can still have been cached, because the count check reads a
                    // different field from the list itself; this early return stops any script
                    // call for it.
                    if (words == null || words.Count == 0)
                        return;

                    var data = new JObject();
                    data[EncodedStrings.Get(18680)] = msg.visitorid;
                    data[EncodedStrings.Get(101506)] = JToken.FromObject(words);
                    // The call is marshalled with InvokeOnUiThreadIfRequired, so the script runs
                    // on the UI thread even if Run was called from another thread.
                    owner.InvokeOnUiThreadIfRequired(() =>
                        owner.ExecuteJavascript(EncodedStrings.Get(101570) +
                                              JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) +
                                              EncodedStrings.Get(9840)));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(EncodedStrings.Get(101524) + ex);
                }
            }
        }

        private sealed class SyncPageTask
        {
            public SynchPageData spdata;
            public List<string> chatremind;
            public List<string> visitorremind;
            public List<string> waitremind;
            public FMain owner;

            internal void Run()
            {
                try
                {
                    // An empty snapshot skips the script call, but the reminders are still
                    // processed, with null passed as the second reminder argument.
                    if (!spdata.IsEmpty)
                        owner.ExecuteJavascript(EncodedStrings.Get(101318) +
                                                JsonConvert.SerializeObject(spdata, Formatting.None) +
                                                EncodedStrings.Get(9840));
                    owner.DoRemind(chatremind, null, visitorremind, waitremind);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(EncodedStrings.Get(101628) + ex);
                }
            }
        }

        private sealed class MessageTask
        {
            public FMain owner;
            public MessageModel model;

            internal void Run()
            {
                // There is no try/catch here, so a serialization or script failure propagates to
                // whoever runs the task.
                owner.ExecuteJavascript(EncodedStrings.Get(101708) +
                                        JsonConvert.SerializeObject(model.BuildMessageItem(0), Formatting.None) +
                                        EncodedStrings.Get(9840));
            }
        }

        private sealed class DataTask
        {
            public JObject data;
            public FMain owner;

            internal void Run()
            {
                // Dates are serialized with Consts.DateTimeConverter, unlike the message and
                // operator tasks, which use default settings.
                owner.ExecuteJavascript(EncodedStrings.Get(101764) +
                                        JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) +
                                        EncodedStrings.Get(9840));
            }
        }

        private sealed class OperatorStatusTask
        {
            public OperatorStatusMessage osm;
            public OperatorItem item;
            public FMain owner;

            internal void Run()
            {
                // The global login status and the form's display are updated only when the status
                // belongs to the logged-in operator; the operator entry is sent to the page in
                // every case.
                if (osm.operatorid == Config.OperatorID)
                {
                    Config.LoginStatus = osm.status;
                    owner.SetLoginStatus();
                }
                owner.ExecuteJavascript(EncodedStrings.Get(101808) +
                                        JsonConvert.SerializeObject(item, Formatting.None) +
                                        EncodedStrings.Get(9840));
            }
        }

        private sealed partial class cv
        {
            public OperatorItem item;
            public FMain bov;
        }
    }
}
