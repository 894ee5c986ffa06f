/*
 * Connects the embedded browser page to mini-program QR code, upload, material and web-page
 * operations. Each public method takes its arguments from JavaScript, parses any JSON into a
 * dynamic object, and passes the work to a controller or to a same-named PascalCase method of this
 * class. Replies go back in one of two ways: callback names are answered through
 * parentForm.JsCefCallback with a GenerateMsg envelope built from status, data and msg, and
 * IJavascriptCallback objects are handed to the worker method. Work wrapped in Task.Run runs on a
 * pool thread and returns to the page at once, while work wrapped in parentForm.Invoke runs on the
 * form's thread and holds the caller until it ends.
 */
using CefSharp;
using LandaTix.Code.JSObjects.Common;
using LandaTix.Code.Util;
using LandaTix.Forms;
using Newtonsoft.Json;
using System;
using System.Drawing.Imaging;
using System.Threading.Tasks;


namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 小程序更新推送
        /// </summary>
        /// <param name="param"></param>
        public void weappUpdatePushSend(string param)
        {
            // The page gets no reply from this call, and the method returns before the push has
            // run.
            Task.Run(new System.Action(() =>
            {
                // DeserializeObject without a target type yields a Json.NET token tree, which the
                // controller reads dynamically.
                new Service.AlteTraWeAppService.WeAppController().UpdatePushSend(Newtonsoft.Json.JsonConvert.DeserializeObject(param));
            }));
        }

        /// <summary>
        /// 获取小程序二维码
        /// </summary>
        /// <param name="callback"></param>
        public void weappGetQrcode(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                // These defaults are what the page receives if parsing or the controller throws
                // before assigning the out values, so a failed call reports status -1 with empty
                // data and message.
                string msg = "";
                int status = -1;
                string data = "";

                try
                {
                    // Declaring the result dynamic defers member lookup on the parsed object to
                    // run time, inside the controller.
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);

                    // The out arguments write straight into the captured locals, so anything the
                    // controller assigns before throwing still reaches the reply.
                    new Service.AlteTraWeAppService.WeAppController().GetQRCode(jsonObj, out status, out data, out msg);
                }
                catch (Exception ex)
                {
                    // The log entry is the localized failure text followed by the full exception
                    // text, and the exception is not rethrown, so the finally block still runs.
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    // Placing the reply in finally means the page is called back on success and on
                    // failure, once per request.
                    parentForm.JsCefCallback(callback, GenerateMsg(status, data, msg));
                }
            }));
        }

        /// <summary>
        /// 保存小程序二维码
        /// </summary>
        /// <param name="callback"></param>
        public void weappAddQrcode(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                string msg = "";
                int status = -1;
                try
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    // Add, update, delete and move return only a status and a message, so their
                    // replies carry an empty data field.
                    new Service.AlteTraWeAppService.WeAppController().AddQRCode(jsonObj, out status, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    // An empty string stands in for data so GenerateMsg receives the same
                    // three-part shape as the data-returning calls.
                    parentForm.JsCefCallback(callback, GenerateMsg(status, "", msg));
                }
            }));
        }

        /// <summary>
        /// 修改小程序二维码
        /// </summary>
        /// <param name="callback"></param>
        public void weappUpdQrcode(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                string msg = "";
                int status = -1;

                try
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    // This is the same pattern as the add call, with UpdQRCode as the controller
                    // step.
                    new Service.AlteTraWeAppService.WeAppController().UpdQRCode(jsonObj, out status, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    parentForm.JsCefCallback(callback, GenerateMsg(status, "", msg));
                }
            }));
        }

        /// <summary>
        /// 删除小程序二维码
        /// </summary>
        /// <param name="callback"></param>
        public void weappDelQrcode(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                string msg = "";
                int status = -1;

                try
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    // This is the same pattern again, with DelQRCode as the controller step.
                    new Service.AlteTraWeAppService.WeAppController().DelQRCode(jsonObj, out status, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    parentForm.JsCefCallback(callback, GenerateMsg(status, "", msg));
                }
            }));
        }

        /// <summary>
        /// 移动小程序二维码分组
        /// </summary>
        /// <param name="callback"></param>
        public void weappMoveQrcodeGroup(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                string msg = "";
                int status = -1;

                try
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    // This is the same pattern again, with MoveQRCodeGroup as the controller step.
                    new Service.AlteTraWeAppService.WeAppController().MoveQRCodeGroup(jsonObj, out status, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    parentForm.JsCefCallback(callback, GenerateMsg(status, "", msg));
                }
            }));
        }

        /// <summary>
        /// 获取小程序二维码日志
        /// </summary>
        /// <param name="callback"></param>
        public void weappGetQrcodeLog(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                string msg = "";
                int status = -1;
                string data = "";

                try
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    // The log queries fill data as well as status and msg, and that data is passed
                    // through unchanged to the reply.
                    new Service.AlteTraWeAppService.WeAppController().GetQRCodeLog(jsonObj, out status, out data, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    parentForm.JsCefCallback(callback, GenerateMsg(status, data, msg));
                }
            }));
        }

        /// <summary>
        /// 获取小程序二维码分组日志
        /// </summary>
        /// <param name="callback"></param>
        public void weappGetQrcodeGroupLog(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                string msg = "";
                int status = -1;
                string data = "";

                try
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    // This is the same data-returning pattern, with GetQRCodeGroupLog as the
                    // controller step.
                    new Service.AlteTraWeAppService.WeAppController().GetQRCodeGroupLog(jsonObj, out status, out data, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    parentForm.JsCefCallback(callback, GenerateMsg(status, data, msg));
                }
            }));
        }

        /// <summary>
        /// 获取小程序二维码日志图表
        /// </summary>
        /// <param name="callback"></param>
        public void weappGetQrcodeLogChart(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                string msg = "";
                int status = -1;
                string data = "";

                try
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject(json);
                    // This is the same data-returning pattern, with GetQRCodeLogChart as the
                    // controller step.
                    new Service.AlteTraWeAppService.WeAppController().GetQRCodeLogChart(jsonObj, out status, out data, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    parentForm.JsCefCallback(callback, GenerateMsg(status, data, msg));
                }
            }));

        }


        /// <summary>
        /// 下载小程序sdk
        /// </summary>
        /// <param name="param"></param>
        public void downloadWeAppSDK(string param)
        {
            try
            {
                // Invoke runs the download on the form's thread and waits for it, so exceptions
                // thrown inside surface here and reach the catch below.
                parentForm.Invoke(new Action(() =>
                {
                    new Service.AlteTraWeAppService.WeAppController().DownloadWeAppSDK(Newtonsoft.Json.JsonConvert.DeserializeObject(param));
                }));
            }
            catch (Exception ex)
            {
                // This log entry uses a fixed prefix in place of the localized failure text used
                // elsewhere, and no reply is sent to the page.
                Public.WriteLog.WriteErrorLog(Public.StringHelper.Append("返回数据失败：", ex.ToString()));
            }
        }


        /// <summary>
        /// 打开小程序素材库
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void openWeappMaterial(string callback, string json)
        {
            Task.Run(new Action(() =>
            {
                string msg = "";
                int status = -1;
                // Data plays the same role as data in the QR code methods; only its capitalization
                // differs.
                string Data = "";
                try
                {
                    dynamic obj = JsonConvert.DeserializeObject(json);
                    // The material upload goes through UpFileController, not WeAppController, yet
                    // it replies in the same envelope format.
                    new UpFileController().UploadAppMaterial(obj, out status, out Data, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    //发送消息
                    parentForm.JsCefCallback(callback, GenerateMsg(status, Data, msg));
                }
            }));
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="istmp"></param>
        /// <param name="thumb"></param>
        public void weappUpload(string callback, int istmp = 0, int thumb = 0)
        {
            // The whole upload, including the reply, runs inside Invoke on the form's thread, so
            // the calling thread waits until UploadFileByOpen and JsCefCallback have both
            // returned.
            parentForm.Invoke(new Action(() =>
            {
                string msg = "";
                int status = -1;
                string Data = "";

                try
                {
                    // istmp and thumb are forwarded as given, and each defaults to 0 when a caller
                    // leaves it out.
                    new UpFileController().UploadFileByOpen(istmp, thumb, out status, out Data, out msg);
                }
                catch (Exception ex)
                {
                    Public.WriteLog.WriteErrorLog(Public.StringHelper.Append(parentForm.Language.Failure, ex.ToString()));
                }
                finally
                {
                    //发送消息
                    parentForm.JsCefCallback(callback, GenerateMsg(status, Data, msg));
                }
            }));
        }

        /// <summary>
        /// This is the second reply style, in which the page passes a callback object and the
        /// worker method answers through it.
        /// </summary>
        public void webGetReceiveCpts(string param, IJavascriptCallback callback)
        {
            // CanExecute is false once the callback can no longer be run in the browser. In that
            // case, or when no callback is given, the request is dropped without doing any work
            // and without replying.
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            Task.Run(new Action(() =>
            {
                // GetReceiveCpts receives the callback and is responsible for answering the page.
                GetReceiveCpts(param, callback);
            }));
        }

        public void webSaveReceiveCpt(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            Task.Run(new Action(() =>
            {
                // This uses the same guard and hand-off as the receive-list call, with
                // SaveReceiveCpt doing the work.
                SaveReceiveCpt(param, callback);
            }));
        }

        public void webDelReceiveCpt(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            Task.Run(new Action(() =>
            {
                // This uses the same guard and hand-off again, with DelReceiveCpt doing the work.
                DelReceiveCpt(param, callback);
            }));
        }

        public void createQRCodeH5(string url, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            Task.Run(new Action(() =>
            {
                // The url is passed to CreateQRCodeH5 unparsed, unlike the JSON parameters
                // elsewhere.
                CreateQRCodeH5(url, callback);
            }));
        }

        public void downQRCodeH5(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            // The download worker runs through Invoke on the form's thread, so this call returns
            // only after DownQRCodeH5 does.
            parentForm.Invoke(new Action(() =>
            {
                DownQRCodeH5(param, callback);
            }));
        }

        public void webReady(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            Task.Run(new Action(() =>
            {
                // WebReady gets the raw param string and the callback on a pool thread.
                WebReady(param, callback);
            }));
        }

        public void uploadVeriiedFile(IJavascriptCallback callback)
        {
            // Unlike the guarded methods above, this passes the callback on unchecked, so
            // UploadVerifiedFile receives it even when it is null or no longer executable.
            parentForm.Invoke(new Action(() =>
            {
                UploadVerifiedFile(callback);
            }));
        }

        public void cptPreview(string param, IJavascriptCallback callback)
        {
            Task.Run(new Action(() =>
            {
                // This also skips the callback check, and CptPreview runs on a pool thread with
                // whatever callback was given.
                CptPreview(param, callback);
            }));
        }

        public void downChatPage(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute)
            {
                return;
            }

            parentForm.Invoke(new Action(() =>
            {
                // The callback is checked first, then DownChatPage runs on the form's thread while
                // the caller waits.
                DownChatPage(param, callback);
            }));
        }

        public void wechatGetList(string json)
        {
            // No callback is involved here, so any result has to reach the page through
            // WechatGetList itself.
            Task.Run(new Action(() =>
            {
                WechatGetList(json);
            }));
        }
    }
}
