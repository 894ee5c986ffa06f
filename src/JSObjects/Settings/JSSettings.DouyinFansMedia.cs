/*
 * Bridges JavaScript in a CefSharp page to handler classes for tags, fans, image-text media and
 * groups, keyword settings, and mass sends. Most methods start a thread-pool task, pass their
 * string parameter to the shared Instance of a handler such as jsFans or jsMass, and return that
 * handler's string result through parentForm.js.CallBackJS. Methods without a callback argument
 * post the result under a fixed FSettings.MSGKEY key the page listens for. Methods given an
 * IJavascriptCallback answer that callback directly, checking it with FSettings.checkJscb before
 * replying. dyUploadImg is the one method marshalled onto the form's UI thread instead of
 * Task.Run.
 */
using CefSharp;
using LandaTix.Code.Commons;
using LandaTix.Code.WSProcessors;
using LandaTix.Forms;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// js调用对象
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 所属父窗口
        /// </summary>

        #region 标签

        public void dydelTags(string param)
        {
            // Task.Run returns control to the browser at once, so the reply always arrives later
            // as a separate message. If the handler throws, CallBackJS is not reached and the page
            // receives no reply.
            Task.Run(new Action(() =>
            {
                // The handler receives parentForm as well as the raw parameter; its string result
                // is forwarded unchanged under delTagsReply.
                string resultStr = jsTags.Instance.dydelTags(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.delTagsReply, resultStr);
            }));
        }

        #endregion

        #region 粉丝

        public void dyAddSyncFansTask(string param)
        {
            Task.Run(new Action(() =>
            {
                // Like the update, remark and invite calls below, this handler also receives
                // parentForm, whereas the paging and detail reads take only the parameter.
                string resultStr = jsFans.Instance.dyAddSyncFansTask(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.addSyncFansTaskReply, resultStr);
            }));
        }

        public void dyGetFansPaging(string param)
        {
            Task.Run(new Action(() =>
            {
                // A read-only query: the result string goes back under getFansPagingReply exactly
                // as the handler returns it, empty or not.
                string resultStr = jsFans.Instance.dyGetFansPaging(param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.getFansPagingReply, resultStr);
            }));
        }

        public void dyGetFanDetail(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsFans.Instance.dyGetFanDetail(param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.getFanDetailReply, resultStr);
            }));
        }

        public void dyUpdateFaninfo(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsFans.Instance.dyUpdateFaninfo(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.updateFaninfoReply, resultStr);
            }));
        }

        public void dyUpdateFanRemark(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsFans.Instance.dyUpdateFanRemark(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.updateFanRemarkReply, resultStr);
            }));
        }

        public void dyFastInviteChat(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsFans.Instance.dyFastInviteChat(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.fastInviteChatReply, resultStr);
            }));
        }

        #endregion

        #region 图文

        /// <summary>
        /// js准备好了，可以获取数据了
        /// </summary>
        public void dyImgMediaready(IJavascriptCallback jscb, string param)
        {
            // A callback that fails checkJscb, or a null, empty or whitespace param, makes the
            // method return with no task started and no reply sent, so the page's callback never
            // fires for such input.
            if (!FSettings.checkJscb(jscb) || string.IsNullOrWhiteSpace(param))
                return;
            Task.Run(new Action(() =>
            {
                string resultStr = jsImgMedia.Instance.dyImgMediaready(jscb, param);
                // Checked a second time because the page may have released the callback while the
                // handler was running.
                if (FSettings.checkJscb(jscb))
                {
                    // A blank result, for example "" or "  ", is sent to the page as null rather
                    // than as the string itself.
                    if (string.IsNullOrWhiteSpace(resultStr))
                    {
                        parentForm.js.CallBackJS(jscb, FSettings.MSGKEY.imgMediareadyReply, null);
                    }
                    else
                    {
                        parentForm.js.CallBackJS(jscb, FSettings.MSGKEY.imgMediareadyReply, resultStr);
                    }
                }
            }));
        }

        public void dyGetImgMediaPaging(IJavascriptCallback jscb, string param)
        {
            // Same entry guard as dyImgMediaready, but here the result is passed on unchanged even
            // when it is empty.
            if (!FSettings.checkJscb(jscb) || string.IsNullOrWhiteSpace(param))
                return;
            Task.Run(new Action(() =>
            {
                string resultStr = jsImgMedia.Instance.dyGetImgMediaPaging(jscb, param);
                if (FSettings.checkJscb(jscb))
                {
                    parentForm.js.CallBackJS(jscb, FSettings.MSGKEY.getImgMediaPagingReply, resultStr);
                }
            }));
        }

        public void dyAddOrUpdateMediaGroup(string param)
        {
            Task.Run(new Action(() =>
            {
                // The group calls pass only param to the handler, not parentForm, and reply under
                // a fixed key rather than a callback.
                string resultStr = jsImgMedia.Instance.dyAddOrUpdateMediaGroup(param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.addOrUpdateMediaGroupReply, resultStr);
            }));
        }

        public void dyDelMediaGroup(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsImgMedia.Instance.dyDelMediaGroup(param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.delMediaGroupReply, resultStr);
            }));
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        public void dyUploadImg(IJavascriptCallback callback, string istmp = "0", string isthumb = "1")
        {
            // Only the callback is validated; istmp and isthumb are strings, defaulting to "0" and
            // "1", and are copied into the upload entity as given.
            if (!FSettings.checkJscb(callback))
                return;
            //上传打开选择文件框进行跨进程，不可以放在run里进行，否会导致无法通讯
            parentForm.BeginInvoke(new Action(() =>
            {
                // The entity carries the form, the media-picture scene constant and the two flags
                // into MiUploadUtils.UploadFiles.
                JSUploadEntity jsuploadEntity = new JSUploadEntity
                {
                    parentForm = parentForm,
                    scene = MiUploadUtils.SCENE_MEDIA_MED_INFO_PIC,
                    istmp = istmp,
                    isthumb = isthumb
                };
                // The continuation runs once the upload task completes. Reading t.Result on a
                // faulted task throws inside the continuation, so no reply is sent in that case.
                MiUploadUtils.UploadFiles(jsuploadEntity).ContinueWith(t => {
                    string resultStr = t.Result;
                    // This CallBackJS overload takes no message key; the upload result string is
                    // handed straight to the callback.
                    if(FSettings.checkJscb(callback))
                        parentForm.js.CallBackJS(callback, resultStr);
                });
            }));
        }

        public void dyAddImgMedia(IJavascriptCallback callback, string param)
        {
            // No callback check happens before the work starts, so the handler runs even if the
            // callback is already gone. Only the reply is skipped in that case.
            Task.Run(new Action(() =>
            {
                string resultStr = jsImgMedia.Instance.dyAddImgMedia(parentForm, param);
                if (FSettings.checkJscb(callback))
                {
                    // The reply goes to the supplied callback without a MSGKEY, unlike
                    // dyUpdateImgMedia and the other media edits below, which broadcast under
                    // fixed keys.
                    parentForm.js.CallBackJS(callback, resultStr);
                }
            }));
        }

        public void dyUpdateImgMedia(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsImgMedia.Instance.dyUpdateImgMedia(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.updateImgMediaReply, resultStr);
            }));
        }

        public void dyDelMedia(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsImgMedia.Instance.dyDelMedia(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.delMediaReply, resultStr);
            }));
        }

        public void dyBatchUpdateMedia(string param)
        {
            Task.Run(new Action(() =>
            {
                // A batch edit uses the same pattern as a single edit: one handler call and one
                // reply string under batchUpdateMediaReply.
                string resultStr = jsImgMedia.Instance.dyBatchUpdateMedia(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.batchUpdateMediaReply, resultStr);
            }));
        }

        #endregion

        #region APP设置

        public void dyGetParameters(IJavascriptCallback jscb, string param)
        {
            if (!FSettings.checkJscb(jscb) || string.IsNullOrWhiteSpace(param))
                return;
            Task.Run(new Action(() =>
            {
                // The callback itself is handed to the handler along with param, so the handler
                // can use it too. The reply below is sent only if the callback still passes
                // checkJscb afterward.
                string resultStr = jsSettings.Instance.dyGetParameters(jscb, param);
                if (FSettings.checkJscb(jscb))
                {
                    parentForm.js.CallBackJS(jscb, FSettings.MSGKEY.getParametersReply, resultStr);
                }
            }));
        }

        public void dyLoadKeywordsReply(IJavascriptCallback jscb, string param)
        {
            if (!FSettings.checkJscb(jscb) || string.IsNullOrWhiteSpace(param))
                return;
            Task.Run(new Action(() =>
            {
                // Same guarded callback pattern as dyGetParameters; the answer is tagged with
                // loadKeywordsReply.
                string resultStr = jsSettings.Instance.dyLoadKeywordsReply(jscb, param);
                if (FSettings.checkJscb(jscb))
                {
                    parentForm.js.CallBackJS(jscb, FSettings.MSGKEY.loadKeywordsReply, resultStr);
                }
            }));
        }

        public void dyUpdateKW(string param)
        {
            Task.Run(new Action(() =>
            {
                // The keyword add, update and delete handlers all receive parentForm and reply
                // under their own fixed keys.
                string resultStr = jsSettings.Instance.dyUpdateKW(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.updateKWReply, resultStr);
            }));
        }

        public void dyAddKW(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsSettings.Instance.dyAddKW(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.addKWReply, resultStr);
            }));
        }

        public void dyDelKW(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsSettings.Instance.dyDelKW(parentForm, param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.delKWReply, resultStr);
            }));
        }

        public void dyMassReady(string param)
        {
            Task.Run(new Action(() =>
            {
                // The mass handlers take only the parameter string, with no form or callback.
                string resultStr = jsMass.Instance.dyMassReady(param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.massReadyReply, resultStr);
            }));
        }

        public void dyGetMass(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsMass.Instance.dyGetMass(param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.getMassReply, resultStr);
            }));
        }

        public void dyLoadMassDetail(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsMass.Instance.dyLoadMassDetail(param);
                parentForm.js.CallBackJS(FSettings.MSGKEY.loadMassDetailReply, resultStr);
            }));
        }

        public void dyDelMass(string param)
        {
            Task.Run(new Action(() =>
            {
                string resultStr = jsMass.Instance.dyDelMass(param);
                // This reply key ends in Result rather than Reply, so the page must listen for
                // delMassResult to see the outcome of a deletion.
                parentForm.js.CallBackJS(FSettings.MSGKEY.delMassResult, resultStr);
            }));
        }

        #endregion
    }
}
