/*
 * Connects settings pages in an embedded Chromium browser to the MiCloudAPI backend and back.
 * Methods that take an IJavascriptCallback run on a thread-pool task and start from an error
 * result. They query the server only when XMain reports a connection, then answer the callback
 * with whatever string the API handler left in msg. The CRM tag methods take no callback and reply
 * by evaluating "crm.reply" through IFrameEvaluate. The remaining methods make no server call and
 * only ask the page to run a named script function, guarded so that a missing function is skipped.
 */
using CefSharp;
using LandaTix.SDK;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Web;
namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        //micloud端调用游览器
        public void evaluatetypeDel(string callback, string json)
        {
            // Runs on a background task so the caller returns at once; callback and json are
            // forwarded unchanged to IFrameEvaluate, with no connection check.
            Task.Run(() => {
                IFrameEvaluate(callback, json);
            });
        }
        #region 客户分配
        //初始化
        public void distributionInit(IJavascriptCallback callback)
        {
            // A null or no-longer-executable callback means nobody can receive the answer, so the
            // server is not contacted at all.
            if (callback == null || !callback.CanExecute) return;
            Task.Run(() => {
                // msg starts as the error result so that, when XMain reports no connection, the
                // page still gets a reply instead of silence.
                string msg = XUtility.GetErrorResult();
                if (XMain.IsConnectToServer() == true)
                {
                    // The handler overwrites msg, but the callback below sees the server's reply
                    // only if MiCloudAPI invokes this handler before QueryRoundRecord returns.
                    // Otherwise the error result is sent.
                    MiCloudAPI.QueryRoundRecord((json) => {
                        msg = XUtility.GetResultString(json);
                    });
                }
                // One reply goes back per call, either the server's result or the default error.
                callback.ExecuteJsCallback(msg);
            });
        }

        /// <summary>
        /// 设置环节顺序
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void distributionUpdateOperatorSeq(IJavascriptCallback callback, string json)
        {
            if (callback == null || !callback.CanExecute) return;
            Task.Run(() => {
                string msg = XUtility.GetErrorResult();
                if (XMain.IsConnectToServer() == true)
                {
                    // The json from the page is passed through as it is; no parsing or validation
                    // happens here.
                    MiCloudAPI.UpdateRoundRecords(json, (jsonData) => {
                        msg = XUtility.GetResultString(jsonData);
                    });
                }
                callback.ExecuteJsCallback(msg);
            });
        }


        /// <summary>
        /// 设置延时规则
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        /// <param name="sender"></param>
        public void distributionUpdateDelayRules(IJavascriptCallback callback, string json, string sender)
        {
            if (callback == null || !callback.CanExecute) return;
            Task.Run(() => {
                string msg = XUtility.GetErrorResult();
                if (XMain.IsConnectToServer() == true)
                {
                    // sender travels alongside json to the API, both untouched. The same
                    // default-error-then-overwrite pattern as distributionInit applies.
                    MiCloudAPI.DistributionUpdateDelayRules(json, sender, (jsonData) => {
                        msg = XUtility.GetResultString(jsonData);
                    });
                }
                callback.ExecuteJsCallback(msg);
            });
        }

        #endregion

        #region 会话结束删除
        //初始化
        public void sessionRulesInit(IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute) return;
            Task.Run(() => {
                string msg = XUtility.GetErrorResult();
                if (XMain.IsConnectToServer() == true)
                {
                    MiCloudAPI.GetSessionRules((json) => {
                        msg = XUtility.GetResultString(json);
                    });
                }
                callback.ExecuteJsCallback(msg);
            });
        }

        //保存会话结束删除设置
        public void sessionRulesSaveSettings(IJavascriptCallback callback, string jsarray)
        {
            if (callback == null || !callback.CanExecute) return;
            Task.Run(() => {
                string msg = XUtility.GetErrorResult();
                if (XMain.IsConnectToServer() == true)
                {
                    // jsarray is handed straight to SaveSessionRules; an empty or malformed string
                    // is left for the API to judge.
                    MiCloudAPI.SaveSessionRules(jsarray, (json) => {
                        msg = XUtility.GetResultString(json);
                    });
                }
                callback.ExecuteJsCallback(msg);
            });
        }
        #endregion

        #region 自动回复设置
        //初始化
        public void autoReplyInit(IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute) return;
            Task.Run(() => {
                string msg = XUtility.GetErrorResult();
                if (XMain.IsConnectToServer() == true)
                {
                    MiCloudAPI.AutoReplyInit((json) => {
                        msg = XUtility.GetResultString(json);
                    });
                }
                callback.ExecuteJsCallback(msg);
            });
        }


        public void autoReplyLoadSettings(IJavascriptCallback callback, int accessway, string op)
        {
            if (callback == null || !callback.CanExecute) return;
            Task.Run(() => {
                // Unlike the other callback methods, the fallback here is an empty JSON object
                // rather than the error result, so a disconnected client loads as if no templates
                // existed.
                string msg = "{}";
                if (XMain.IsConnectToServer() == true)
                {
                    // accessway and op select what is fetched; autoReplySaveSettings takes the
                    // same pair of arguments when saving.
                    MiCloudAPI.GetAutoReplyTemplates(accessway, op, (json) => {
                        msg = XUtility.GetResultString(json);
                    });
                }
                callback.ExecuteJsCallback(msg);
            });

        }
        //保存自动回复设置
        public void autoReplySaveSettings(IJavascriptCallback callback, string jsarray, int accessway, string op)
        {
            if (callback == null || !callback.CanExecute) return;
            Task.Run(() => {
                string msg = XUtility.GetErrorResult();
                if (XMain.IsConnectToServer() == true)
                {
                    MiCloudAPI.SaveAutoReplyTemplates(jsarray, accessway, op, (json) => {
                        msg = XUtility.GetResultString(json);
                    });
                }
                callback.ExecuteJsCallback(msg);
            });
        }
        #endregion


        #region CRM

        /// <summary>
        /// 操作数据库
        /// </summary>
        public void crmReady()
        {
            Task.Run(() => {
                // The typeof guard makes the JavaScript short-circuit, so reloadLongneedDatabase
                // is called only when the page defines it and pages without it raise no
                // ReferenceError. An empty string is given as the second argument.
                IFrameEvaluate("typeof(reloadLongneedDatabase) != 'undefined' && reloadLongneedDatabase()", "");
            });
        }
        //标签维护--标签组--添加
        public void crmAddTagGroup(string param)
        {
            Task.Run(() => {
                // With no callback to answer, failure is reported by evaluating crm.reply with the
                // error result, and return skips the server call.
                if (XMain.IsConnectToServer() == false)
                {
                    IFrameEvaluate("crm.reply", XUtility.GetErrorResult());
                    return;
                }
                // The raw server json goes to crm.reply unchanged. Every CRM tag action in this
                // region replies through this one name, so the page receives all of their answers
                // in the same place.
                MiCloudAPI.CrmAddTagGroup(param, (json) => {
                    IFrameEvaluate("crm.reply", json);
                });
            });
        }

        //标签维护--标签组--更新
        public void crmUpdateTagGroup(string param)
        {
            Task.Run(() => {
                if (XMain.IsConnectToServer() == false)
                {
                    IFrameEvaluate("crm.reply", XUtility.GetErrorResult());
                    return;
                }

                MiCloudAPI.CrmUpdateTagGroup(param, (json) => {
                    IFrameEvaluate("crm.reply", json);
                });
            });
        }

        //标签维护--标签--添加
        public void crmAddTag(string param)
        {
            Task.Run(() => {
                if (XMain.IsConnectToServer() == false)
                {
                    IFrameEvaluate("crm.reply", XUtility.GetErrorResult());
                    return;
                }

                MiCloudAPI.CrmAddTag(param, (json) => {
                    IFrameEvaluate("crm.reply", json);
                });
            });
        }

        //标签维护--标签--更新
        public void crmUpdateTag(string param)
        {
            Task.Run(() => {
                if (XMain.IsConnectToServer() == false)
                {
                    IFrameEvaluate("crm.reply", XUtility.GetErrorResult());
                    return;
                }

                MiCloudAPI.CrmUpdateTag(param, (json) => {
                    IFrameEvaluate("crm.reply", json);
                });
            });
        }

        //标签维护--标签删除
        public void crmDelTag(string param)
        {
            Task.Run(() => {
                if (XMain.IsConnectToServer() == false)
                {
                    IFrameEvaluate("crm.reply", XUtility.GetErrorResult());
                    return;
                }

                // Same shape as the add and update methods: connection check first, then the raw
                // reply to crm.reply.
                MiCloudAPI.CrmDelTags(param, (json) => {
                    IFrameEvaluate("crm.reply", json);
                });
            });
        }

        //标签维护--标签组--删除
        public void crmDelTagGroup(string param)
        {
            Task.Run(() => {
                if (XMain.IsConnectToServer() == false)
                {
                    IFrameEvaluate("crm.reply", XUtility.GetErrorResult());
                    return;
                }

                MiCloudAPI.CrmDelTagGroups(param, (json) => {
                    IFrameEvaluate("crm.reply", json);
                });
            });
        }

        //标签维护--标签拖拽--批量更新
        public void crmBatchUpdateSort(string param)
        {
            Task.Run(() => {
                if (XMain.IsConnectToServer() == false)
                {
                    IFrameEvaluate("crm.reply", XUtility.GetErrorResult());
                    return;
                }
                // param carries the whole drag result in one string and is sent in a single
                // CrmBatchUpdateSort call rather than one call per tag.
                MiCloudAPI.CrmBatchUpdateSort(param, (json) => {
                    IFrameEvaluate("crm.reply", json);
                });
            });
        }

        // 获取可用标签和标签分组
        public void crmGetTagAndGroup()
        {
            Task.Run(() => {
                // No server call here; the page's own latestTagAndGroup is asked to run, guarded
                // by typeof as in crmReady.
                IFrameEvaluate("typeof(latestTagAndGroup) != 'undefined' && latestTagAndGroup()", "");
            });
        }


        /// <summary>
        /// 获取系统字段
        /// </summary>
        public void crmGetField()
        {
            Task.Run(() => {
                IFrameEvaluate("typeof(crmFields) != 'undefined' && crmFields()", "");
            });
        }

        /// <summary>
        /// 保存系统字段
        /// </summary>
        /// <param name="param"></param>
        public void crmSaveField(string param)
        {
            Task.Run(() => {
                // Although this is the save method, nothing is sent to MiCloudAPI; param is only
                // forwarded with the crmReply expression to IFrameEvaluate.
                IFrameEvaluate("typeof(crmReply) != 'undefined' && crmReply()", param);
            });
        }
        #endregion

        #region 抖音客服

        public void dyloadAuthItems(string param)
        {
            Task.Run(() => {
                // Each method in this region follows one form: run on a task, pass a
                // typeof-guarded call of a page function plus param to IFrameEvaluate, and skip
                // the connection check.
                IFrameEvaluate("typeof(dyloadAuthItems) != 'undefined' && dyloadAuthItems()", param);
            });
        }

        public void getAuthUrl()
        {
            Task.Run(() => {
                IFrameEvaluate("typeof(getAuthUrl) != 'undefined' && getAuthUrl()", "");
            });
        }

        public void dyUnbind(string param)
        {
            Task.Run(() => {
                IFrameEvaluate("typeof(dyUnbind) != 'undefined' && dyUnbind()", param);
            });
        }

        /// <summary>
        /// param defaults to an empty string so the method can be called without arguments.
        /// </summary>
        public void dyGetFansTags(string param = "")
        {
            Task.Run(() => {
                IFrameEvaluate("typeof(dyGetFansTags) != 'undefined' && dyGetFansTags()", param);
            });
        }

        public void dyUpdateTags(string param)
        {
            Task.Run(() => {
                // The C# name differs from the page function: dyUpdateTags triggers
                // updateFansTags, and dyAddTag below triggers addFansTags.
                IFrameEvaluate("typeof(updateFansTags) != 'undefined' && updateFansTags()", param);
            });
        }

        public void dyAddTag(string param)
        {
            Task.Run(() => {
                IFrameEvaluate("typeof(addFansTags) != 'undefined' && addFansTags()", param);
            });
        }



        #endregion
    }
}
