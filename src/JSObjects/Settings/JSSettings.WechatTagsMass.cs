/*
 * Exposes WeChat account management operations (tags, mass messages, fan counts, templates,
 * auto-reply rules and poster templates) to JavaScript in a CefSharp browser, as part of the
 * JSSettings class. Most methods take a callback name and a JSON string and move their work onto a
 * thread-pool task. They compare the level stored under Ade1Configs[MICHATAPILEVEL] with a minimum
 * for that operation. If it passes, they marshal onto the form's thread with parentForm.Invoke,
 * locate a named user control in the form's control tree, and pass it to WApiUc along with the
 * callback and JSON. A level that is too low is reported through ApiFail, while exceptions are
 * only written to the console, so the JavaScript callback hears nothing in that case. The
 * auto-reply and parameter methods instead take an IJavascriptCallback, return early when it is
 * not alive or the parameter is blank, and report through ExecJSCbSucceed.
 */
using CefSharp;
using LandaTix.Code.JSObjects.Settings;
using LandaTix.Forms;
using MiChatLibrary.WeChat.JSApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>
        /// Deserializes the JSON into WTGroupJsonBase and asks the form to update conversations by
        /// remark. A count above zero is reported as SucceedCode, and zero or less as
        /// F_SETTING_CONFIG_IDENTICAL. For example, a return of 3 reports success, while 0 reports
        /// the "identical" code. JSON that deserializes to null makes the field access throw inside
        /// the Invoke, and that exception is only logged.
        /// </summary>
        public void wechatUpdByRemark(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    WTGroupJsonBase wt2wcBase = JsonConvert.DeserializeObject<WTGroupJsonBase>(json);

                    // UpdByRemark works on the form, so it runs through Invoke, while Task.Run
                    // keeps the calling thread from waiting on the UI thread.
                    this.parentForm.Invoke(() =>
                    {
                        if (this.parentForm.UpdByRemark(wt2wcBase.remark, wt2wcBase.conversations) > 0)
                        {
                            ExecuteJsFunc(callback, SucceedCode);
                        }
                        else
                        {
                            ExecuteJsFunc(callback, F_SETTING_CONFIG_IDENTICAL);
                        }
                    });
                }
                catch (Exception e)
                {
                    // Only logs the error; the callback is not called on failure.
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatUpdByRemark()", e.ToString()));
                }
            });
        }

        /// <summary>
        /// Unlike the tag and mass methods, this path has no API-level check.
        /// </summary>
        public void wechatReply(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    // wxway is created lazily, so the first call can find it null.
                    if (this.wxway != null)
                    {
                        // The raw JSON is passed through unchanged as the event payload.
                        // SucceedCode right after means the push event was triggered, not that a
                        // reply was delivered.
                        this.wxway.triggerPushEventByCode("send", 2000, "push.example", json);
                        ExecuteJsFunc(callback, SucceedCode);
                    }
                    else
                    {
                        // When wxway is missing, this call creates it and answers WAY_WAITER_1.
                        // The JSON of this call is not pushed, so the caller has to call again
                        // once the way exists.
                        this.CreateWxWay();
                        ExecuteJsFunc(callback, WAY_WAITER_1);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatReply()", e.ToString()));
                }
            });
        }

        /// <summary>
        /// Runs on the calling thread without Task.Run, so it waits while the form opens the fans
        /// export through Invoke.
        /// </summary>
        public void wechatExportFans(string callback, string json)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(json);
                // JSON text "null" deserializes to a null JObject, and the method then returns
                // without calling back.
                if (jo == null)
                {
                    return;
                }
                this.parentForm.Invoke(() =>
                {
                    // The token is turned into a string and compared with "true". For example,
                    // {"isall":"true"} opens the export for all fans, while a missing isall gives
                    // null + "", which is "", and so false.
                    this.parentForm.OpenWXFansS(jo["isall"] + "" == "true");
                });
            }
            catch (Exception e)
            {
                ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatExportFans()", e.ToString()));
            }
        }

        /// <summary>
        /// Needs level 0 or higher; a negative level is refused through ApiFail.
        /// </summary>
        public void wechatGetTag(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 0)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            // Walks panel2, ucMsgView, tabControl1, tabPageCW, splitContainer1 and
                            // its Panel2 to reach the view by name. A name-keyed Controls lookup
                            // returns null when no child has that name, so a renamed control makes
                            // the next step throw. A failed "as" cast also yields null.
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcGetTagView"] as UcBaseView;
                            // WApiUc receives the located view plus the untouched callback and
                            // JSON; the request is handled there.
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatGetTag()", e.ToString()));
                }
            });
        }
        /// <summary>
        /// Adding a tag needs level 1 or higher, so a configured level of 0 can read tags but not
        /// change them.
        /// </summary>
        public void wechatAddTag(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    // The same ">= 1" gate guards every tag and mass change in this part of the
                    // class.
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 1)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcAddTagView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatAddTag()", e.ToString()));
                }
            });
        }
        /// <summary>
        /// Same flow as wechatAddTag, routed to the UcUpdTagView control.
        /// </summary>
        public void wechatUpdTag(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 1)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcUpdTagView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatUpdTag()", e.ToString()));
                }
            });
        }
        /// <summary>
        /// Same flow as wechatAddTag, routed to the UcDelTagView control.
        /// </summary>
        public void wechatDelTag(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 1)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcDelTagView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatDelTag()", e.ToString()));
                }
            });
        }

        /// <summary>
        /// Has no level check at all, so it reaches ucGetMassView even when the configured level is
        /// negative.
        /// </summary>
        public void wechatGetMass(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    this.parentForm.Invoke(() =>
                    {
                        // This view name starts with a lowercase "uc", unlike its siblings.
                        // Name-keyed Controls lookups are case-insensitive, so the lookup does not
                        // depend on that casing.
                        UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["ucGetMassView"] as UcBaseView;
                        this.WApiUc(fv, callback, json);
                    });
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatGetMass()", e.ToString()));
                }
            });
        }
        /// <summary>
        /// Creating a mass message needs level 1 or higher; below that ApiFail answers the
        /// callback.
        /// </summary>
        public void wechatAddMass(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 1)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcAddMassView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatAddMass()", e.ToString()));
                }
            });
        }
        /// <summary>
        /// Same level-1 gate and control path as wechatAddMass, routed to UcUpdMassView.
        /// </summary>
        public void wechatUpdMass(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 1)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcUpdMassView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatUpdMass()", e.ToString()));
                }
            });
        }
        /// <summary>
        /// Same level-1 gate and control path as wechatAddMass, routed to UcDelMassView.
        /// </summary>
        public void wechatDelMass(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 1)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcDelMassView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatDelMass()", e.ToString()));
                }
            });
        }
        /// <summary>
        /// A preview send counts as a change and needs level 1 or higher, routed to
        /// UcPreviewSendView.
        /// </summary>
        public void wechatPreviewSend(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 1)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcPreviewSendView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatPreviewSend()", e.ToString()));
                }
            });
        }

        /// <summary>
        /// Reading the fan count needs only level 0, like wechatGetTag.
        /// </summary>
        public void wechatGetFansCount(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 0)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcGetFansCountView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatGetFansCount()", e.ToString()));
                }
            });
        }

        /// <summary>
        /// Templates need level 2 or higher. For example, a configured level of 1 passes every tag
        /// and mass gate but is refused here through ApiFail.
        /// </summary>
        public void wechatGetTemplate(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 2)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = ((this.parentForm.Controls["panel2"].Controls["ucMsgView"] as UcMDBaseView).Controls["tabControl1"].
                                Controls["tabPageCW"].Controls["splitContainer1"] as SplitContainer).Panel2.Controls["UcGetTemplateView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatGetTemplate()", e.ToString()));
                }
            });
        }

        /// <summary>
        /// Returns the "parameters" entry of the form's Jso.Config to the JavaScript callback.
        /// </summary>
        public void wechatGetParameters(IJavascriptCallback jscb, string param)
        {
            // Returns silently when the callback object is no longer alive or param is blank, so
            // JavaScript gets no answer in either case.
            if (!JSCallbackIsAlive(jscb) || string.IsNullOrWhiteSpace(param))
            {
                return;
            }
            Task.Run(() =>
            {
                // The read runs on a thread-pool thread without Invoke or try/catch.
                JToken jToken = parentForm.Jso.Config["parameters"];
                ExecJSCbSucceed(jscb, jToken);
            });
        }
        /// <summary>
        /// Returns the form's current auto-reply rule list through the callback, after the same
        /// alive and non-blank checks.
        /// </summary>
        public void wechatLoadAutoReplyRule(IJavascriptCallback jscb, string param)
        {
            if (!JSCallbackIsAlive(jscb) || string.IsNullOrWhiteSpace(param))
            {
                return;
            }
            Task.Run(() =>
            {
                JToken jo = parentForm.Jso.RuleList;
                ExecJSCbSucceed(jscb, jo);
            });
        }
        /// <summary>
        /// Returns the form's rule model, which the JavaScript side can use as a template for new
        /// rules.
        /// </summary>
        public void wechatGetRuleModel(IJavascriptCallback jscb, string param)
        {
            if (!JSCallbackIsAlive(jscb) || string.IsNullOrWhiteSpace(param))
            {
                return;
            }
            Task.Run(() =>
            {
                JToken jo = parentForm.Jso.RuleModel;
                ExecJSCbSucceed(jscb, jo);
            });
        }
        /// <summary>
        /// Hands the raw param string to the form to update a rule. Success is reported once
        /// UpAutoReplyRule returns, and its outcome is not checked.
        /// </summary>
        public void wechatUpAutoReplyRule(IJavascriptCallback jscb, string param)
        {
            if (!JSCallbackIsAlive(jscb) || string.IsNullOrWhiteSpace(param))
            {
                return;
            }
            Task.Run(() =>
            {
                this.parentForm.UpAutoReplyRule(param);
                ExecJSCbSucceed(jscb, SucceedCode);
            });
        }
        /// <summary>
        /// Hands the raw param string to the form to add a rule, then reports SucceedCode once
        /// AddAutoReplyRule returns.
        /// </summary>
        public void wechatAddAutoReplyRule(IJavascriptCallback jscb, string param)
        {
            if (!JSCallbackIsAlive(jscb) || string.IsNullOrWhiteSpace(param))
            {
                return;
            }
            Task.Run(() =>
            {
                this.parentForm.AddAutoReplyRule(param);
                ExecJSCbSucceed(jscb, SucceedCode);
            });
        }
        /// <summary>
        /// Hands the raw param string to the form to delete a rule, then reports SucceedCode once
        /// DelAutoReplyRule returns.
        /// </summary>
        public void wechatDelAutoReplyRule(IJavascriptCallback jscb, string param)
        {
            if (!JSCallbackIsAlive(jscb) || string.IsNullOrWhiteSpace(param))
            {
                return;
            }
            Task.Run(() =>
            {
                this.parentForm.DelAutoReplyRule(param);
                ExecJSCbSucceed(jscb, SucceedCode);
            });
        }

        /// <summary>
        /// Poster templates live in UcPosterView, which sits directly under panel2 rather than
        /// inside the message view's split container; this read needs level 0.
        /// </summary>
        public void wechatGetPosterTemplate(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 0)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = this.parentForm.Controls["panel2"].Controls["UcPosterView"] as UcBaseView;
                            this.WApiUc(fv, callback, json);
                        });

                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatGetPosterTemplate()", e.ToString()));
                }
            });
        }
        /// <summary>
        /// Adding a poster template needs level 1. The UcaddPosTempView child of UcPosterView
        /// handles the request, and the poster view is then brought forward to show it.
        /// </summary>
        public void wechatAddPosterTemplate(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    if (Ade1Configs[MICHATAPILEVEL].ToInt32() >= 1)
                    {
                        this.parentForm.Invoke(() =>
                        {
                            UcBaseView fv = this.parentForm.Controls["panel2"].Controls["UcPosterView"] as UcBaseView;
                            // A missing or differently typed child yields null here, and that null
                            // goes to WApiUc as the view.
                            UcBaseView aptv = fv.Controls["UcaddPosTempView"] as UcBaseView;
                            this.WApiUc(aptv, callback, json);
                            // This Invoke is made from inside the outer UI-thread delegate, so its
                            // screen changes run only after WApiUc has returned.
                            this.parentForm.Invoke(() =>
                            {
                                // Empties the sibling UcPosCommView so its content does not remain
                                // behind the poster view; a missing UcPosCommView throws here.
                                this.parentForm.Controls["panel2"].Controls["UcPosCommView"].Controls.Clear();
                                fv.ShowUcView(aptv);
                                // Show and BringToFront make the poster view visible and move it
                                // to the top of panel2's z-order, so it covers the other panel2
                                // views.
                                fv.Show();
                                fv.BringToFront();
                            });
                        });
                    }
                    else
                    {
                        this.ApiFail(callback);
                    }
                }
                catch (Exception e)
                {
                    ConsoleAppendLine(string.Format(CommonConstant.ErrorTip, "wechatAddPosterTemplate()", e.ToString()));
                }
            });
        }
    }
}
