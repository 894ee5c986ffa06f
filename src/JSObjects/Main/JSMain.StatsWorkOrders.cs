/*
 * Exposes statistics and work-order operations to JavaScript running in a CefSharp browser, with
 * each method passing a text parameter from the page to a matching DataCache call. Most methods
 * follow the same path. They return early if the JavaScript callback is missing or can no longer
 * run. Otherwise, inside the delegate given to BeginInvoke, they fetch a result from DataCache,
 * serialize it to JSON with Newtonsoft.Json and hand that string to the callback. The two export
 * methods take no callback and run their work through InvokeGo on parentForm instead, and the
 * online-time export parses and checks its parameter before building an OnlineDetailExportState.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CefSharp;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 对话统计数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsDialogueStatisticData(CefSharp.IJavascriptCallback callback, string param)
        {
            // CanExecute is false once the browser resources behind the callback are gone, so
            // returning here means DataCache is not queried at all for a page that can no longer
            // receive the reply.
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            // The lookup, serialization and reply all run inside this delegate, so whatever timing
            // or thread rules BeginInvoke has apply to the DataCache call as well as to the
            // callback.
            BeginInvoke(() =>
            {
                var pInfo = DataCache.获取对话统计数据(param);
                // The page always receives a JSON string rather than an object, and a null result
                // from DataCache serializes to the text "null", which the JavaScript side has to
                // handle.
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(pInfo);
                // ExecuteAsync returns a task that is not awaited, so this method never learns
                // whether the page-side function ran or threw.
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 获取工单统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsGetWorkOrderStatistic(IJavascriptCallback callback, string param)
        {
            // This is the same guard as in the other callback methods, so nothing is computed for
            // an absent or dead callback.
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // param is passed on exactly as received, so its format is whatever
                // DataCache.获取工单统计 accepts.
                var pInfo = DataCache.获取工单统计(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(pInfo);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 获取客服工单统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsGetOperatorWorkOrderStatistic(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // This follows the same guard, delegate, serialize and reply sequence as the
                // statistics methods above, differing only in the DataCache call.
                var pInfo = DataCache.获取客服工单统计(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(pInfo);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 获取客服的用户统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsGetOperatorWorkloadStatistic(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                var pInfo = DataCache.获取客服工作量统计(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(pInfo);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 获取评论统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsGetCommentStatistic(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // The serialized shape of the reply is whatever object DataCache returns, so
                // changing that return type changes the JSON the page parses.
                var pInfo = DataCache.获取评论统计(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(pInfo);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 登录统计数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsLoginStatisticData(CefSharp.IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // Login and online statistics below use the same flow, and their param strings go
                // to DataCache untouched.
                var pInfo = DataCache.获取用户登录统计数据(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(pInfo);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 在线统计数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsOnlineStatisticData(CefSharp.IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                var pInfo = DataCache.获取在线统计数据(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(pInfo);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 导出登录日志
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsLoginLogExport(string param)
        {
            // There is no callback here, so the export runs through InvokeGo on parentForm and
            // nothing from DataCache is reported back to JavaScript by this method.
            InvokeGo(parentForm, () =>
            {
                var pInfo = DataCache.导出登录日志(param);
            });
        }
        /// <summary>
        /// 导出在线时长
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stsOnlinetimeExport(string param)
        {
            // The whole parse sits inside try, so malformed input ends in a log entry rather than
            // an exception escaping into the CefSharp binding.
            try
            {
                // param must be a JSON object; an array or scalar makes this cast throw
                // InvalidCastException, which the catch below logs.
                Newtonsoft.Json.Linq.JObject job = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(param);
                // "otext" must be present and hold an object of string values; when the key is
                // missing, job["otext"] is null and calling ToString on it throws, landing in the
                // catch.
                Dictionary<string, string> dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(job["otext"].ToString());
                // "dataList" is read the same way and must be an array that deserializes into
                // OnlinetimeExportItem records.
                List<Code.Models.OnlinetimeExportItem> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Code.Models.OnlinetimeExportItem>>(job["dataList"].ToString());

                // Example: {"otext":{"name":"Name"},"dataList":[]} yields an empty list and
                // returns here with nothing exported and nothing logged.
                if (list == null || list.Count == 0)
                {
                    return;
                }

                // An empty "otext" object also stops the export silently; because the list check
                // runs first, input where both are empty returns at the earlier check.
                if (dic == null || dic.Count == 0)
                {
                    return;
                }

                // Only input that passed both checks gets here, and the export state receives the
                // parsed JObject, both collections and a reference back to this JSMain before
                // Export runs through InvokeGo on parentForm.
                InvokeGo(parentForm, () =>
                {
                    new OnlineDetailExportState { job = job, list = list, dic = dic, main = this }.Export();
                });
            }
            catch (Exception ex)
            {
                // The log entry carries the full exception text, and the page is not told that the
                // export failed.
                Code.Common.LogHelper.Log(string.Format("ClientHelper stsOnlinetimeExport--导出在线时长, exception:{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// 工单初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderInit(string param, IJavascriptCallback callback)
        {
            // workOrderInit and the work-order methods below take param first and callback second,
            // the reverse of the sts methods, so JavaScript must pass its arguments in that order.
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                var info = DataCache.初始化工单(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 获取工单列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getWorkOrderList(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // Any paging or filtering values for the list travel inside param, since this
                // method adds nothing of its own.
                var info = DataCache.获取列表(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 新增工单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addWorkOrder(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // Whatever DataCache.新增工单 returns, including any failure it reports as data,
                // reaches the page only as its serialized JSON.
                var info = DataCache.新增工单(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 编辑工单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void editWorkOrder(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // Single-item edit; the batch variant below sends one param string for many items
                // to a separate DataCache call.
                var info = DataCache.编辑工单(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 批量编辑工单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void batchEditWorkOrder(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // The whole batch is one DataCache call, so the page gets a single JSON reply
                // rather than one per work order.
                var info = DataCache.批量编辑工单(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 批量删除工单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void batchDelWorkOrder(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // Batch deletion reports back through the same single serialized result.
                var info = DataCache.批量删除工单(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }

        /// <summary>
        /// 获取所有客服
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderGetCustomers(string param, IJavascriptCallback callback)
        {
            BeginInvoke(() =>
            {
                // The customer list comes from DataCache.工单获取所有客服 with param passed through
                // unchanged.
                var info = DataCache.工单获取所有客服(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }

        /// <summary>
        /// 表头
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderGetTableHeader(IJavascriptCallback callback)
        {
            BeginInvoke(() =>
            {
                // 工单获取表头 takes no argument, so JavaScript calls workOrderGetTableHeader with only
                // the callback.
                var info = DataCache.工单获取表头();
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }

        /// <summary>
        /// 设置表头
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderSetTableHeader(string param, IJavascriptCallback callback)
        {
            BeginInvoke(() =>
            {
                // The header layout sent by the page in param is handed to DataCache, and its
                // result is returned as JSON.
                var info = DataCache.工单设置表头(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 工单详情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderDetail(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // The detail lookup key travels in param, and the reply is the serialized detail
                // object.
                var info = DataCache.工单详情(param);
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }
        /// <summary>
        /// 获取工单分类
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderGetTypes(IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            BeginInvoke(() =>
            {
                // Like the table-header read, this call takes nothing from the page, and the
                // callback is the single parameter.
                var info = DataCache.工单获取分类();
                var data = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                callback.ExecuteAsync(data);
            });
        }
    }
}
