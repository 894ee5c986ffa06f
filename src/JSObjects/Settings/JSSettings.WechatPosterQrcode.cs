/*
 * Forwards calls that each carry a callback name and a JSON string to the On-prefixed handler of
 * the same name on the shared JSSettings.Instance. Each call passes the ParentForm of
 * parentForm.FBrowser1 as the first argument. Most methods queue that handler on the thread pool
 * and return at once, leaving the raw JSON and the callback for the handler to interpret. The
 * three export methods instead parse the JSON themselves and stop quietly when it parses to null.
 * They then run the handler synchronously on parentForm's thread through Invoke and log any
 * failure. No state is kept here beyond reading the parentForm field.
 */
using System;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code;
using LandaTix.Code.Common;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using LandaTix.Forms;
using System.Runtime.CompilerServices;
using LandaTix.Code.JSObjects.Settings;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// NoInlining keeps this method, like every other method in this file, as its own call
        /// frame instead of letting the JIT fold it into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatUpdPosterTemplate(string callback, string json)
        {
            // The caller returns before the handler starts, and parentForm and its browser are
            // read only when a pool thread runs the item, so the handler sees whatever parentForm
            // holds at that moment.
            ThreadPool.QueueUserWorkItem(o =>
            {
                // The json and callback strings go through untouched; parsing and any reply
                // through the callback are left to the handler, and no exception from it is caught
                // in this method.
                JSSettings.Instance.OnwechatUpdPosterTemplate(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatDelPosterTemplate(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatDelPosterTemplate(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatUpdTemplateByGroupId(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatUpdTemplateByGroupId(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        /// <summary>
        /// The read-only lookups follow the same queue-and-return pattern, so results can only come
        /// back through whatever the handler does with the callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatGetFansPoster(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatGetFansPoster(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatGetPosterLog(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatGetPosterLog(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        /// <summary>
        /// Unlike the queued methods, this runs on the calling thread and blocks until the handler
        /// is done, and the callback argument is never used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatExportPoster(string callback, string json)
        {
            try
            {
                // Malformed JSON, or JSON whose top level is not an object such as "[1]", throws
                // here and lands in the catch below.
                JObject obj = JsonConvert.DeserializeObject<JObject>(json);
                // A literal JSON null parses to a null JObject, so the export is skipped with
                // nothing logged.
                if (obj == null)
                {
                    return;
                }
                // Invoke marshals the handler onto the thread that owns parentForm and waits for
                // it; an exception thrown inside is rethrown here and is also logged below.
                parentForm.Invoke(new Action(() =>
                {
                    JSSettings.Instance.OnwechatExportPoster(parentForm.FBrowser1.ParentForm, obj);
                }));
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, goes to the log, and the error is
                // not reported back to the caller.
                LogHelper.WriteLog("wechatExportPoster error: " + ex.ToString());
            }
        }

        #region code
        /// <summary>
        /// The code operations use the same queue-and-return shape as the poster ones, each
        /// delegating to the handler whose name adds the On prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatGetCode(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatGetCode(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatAddCode(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatAddCode(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatUpdCode(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatUpdCode(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatDelCode(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatDelCode(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatUpdCodeByGroupId(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatUpdCodeByGroupId(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatGetCodeLog(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatGetCodeLog(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        /// <summary>
        /// Same parse, null check, Invoke and log sequence as wechatExportPoster, ending in
        /// OnwechatExportCode with the parsed object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatExportCode(string callback, string json)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(json);
                if (obj == null)
                {
                    return;
                }
                parentForm.Invoke(new Action(() =>
                {
                    JSSettings.Instance.OnwechatExportCode(parentForm.FBrowser1.ParentForm, obj);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("wechatExportCode error: " + ex.ToString());
            }
        }
        #endregion

        #region qrcode
        /// <summary>
        /// The QR code operations mirror the code operations one for one, again queued on the
        /// thread pool with json and callback passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatGetQrcode(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatGetQrcode(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatAddQrcode(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatAddQrcode(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatUpdQrcode(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatUpdQrcode(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatDelQrcode(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatDelQrcode(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatUpdQrcodeByGroupId(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatUpdQrcodeByGroupId(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatGetQrcodeLog(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatGetQrcodeLog(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        /// <summary>
        /// Same synchronous parse, null check, Invoke and log sequence as the other two export
        /// methods, ending in OnwechatExportQrcode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatExportQrcode(string callback, string json)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(json);
                if (obj == null)
                {
                    return;
                }
                parentForm.Invoke(new Action(() =>
                {
                    JSSettings.Instance.OnwechatExportQrcode(parentForm.FBrowser1.ParentForm, obj);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("wechatExportQrcode error: " + ex.ToString());
            }
        }

        #endregion

        #region push

        /// <summary>
        /// Only a get and an add exist for pushes; both are queued like the other non-export
        /// methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatGetPush(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatGetPush(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void wechatAddPush(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                JSSettings.Instance.OnwechatAddPush(parentForm.FBrowser1.ParentForm, callback, json);
            });
        }

        #endregion


    }
}
