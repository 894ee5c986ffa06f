/*
 * Bridges calls from page script into the desktop side for the video, comment, card, batch-send,
 * quick-reply and enterprise-site features. Most data methods first check that the script callback
 * can still run. They then start a background task that passes the page's raw string to a matching
 * WL helper and return the helper's result through the callback. The enterprise methods also leave
 * the calling thread on a task, but they hand the real work to parentForm through Invoke so that
 * it runs on the form's own thread.
 */
using System;
using System.Web;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using Mi.JavaScriptProcesser.Extendsions;
using MiDataRWLib;
using Mi.BWL;
using Mi.Common;
using MiChatClient.CefEip.ModelEx;
using Newtonsoft.Json;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>
        /// 新建
        /// </summary>
        public void dyAddBathSend(string param)
        {
            // No callback is taken, so the page gets no result or error. The task is started but
            // not awaited, so any exception from AddOrUpdate stays inside it.
            new Task(() =>
            {
                new BathSendWL().AddOrUpdate(param);

            }).Start();
        }


        public void dyUpdateBathSend(string param)
        {
            new Task(() =>
            {
                // Calls the same AddOrUpdate as dyAddBathSend, so adding and updating differ only
                // in what param carries.
                new BathSendWL().AddOrUpdate(param);

            }).Start();

        }


        public void dyGetVideoList(IJavascriptCallback jscb, string param)
        {
            // If the callback can no longer run, the method returns before querying, so no work is
            // done for a page that cannot receive it.
            if (!jscb.CanExecute)
                return;
            new Task(() =>
            {
                jscb.Execute(new VideoWL().Gets(param));
            }).Start();

        }


        public void dyDelVideo(IJavascriptCallback jscb, string param)
        {
            if (!jscb.CanExecute)
                return;
            new Task(() =>
            {
                new VideoWL().DeleteRecords(param);
                // The empty string only tells the page that the delete has finished and carries no
                // count or status. It is not sent if DeleteRecords throws.
                jscb.Execute("");
            }).Start();

        }



        public void dyPlayVideo(IJavascriptCallback jsCallBack, string json)
        {
            // Unlike the other methods, this one also skips null or empty json. It uses Task.Run,
            // which creates and starts the work in one step.
            if (!jsCallBack.CanExecute || string.IsNullOrEmpty(json))
                return;
            Task.Run(() =>
            {
                jsCallBack.Execute(VideoWL.GetTempFile(json));

            });
        }



        public void dyGetCommentList(IJavascriptCallback jscb, string param)
        {
            if (!jscb.CanExecute)
                return;
            new Task(() =>
            {
                jscb.Execute(new CommentWL().GetList(param));
            }).Start();
        }


        public void dyReplyComment(IJavascriptCallback jscb, string param)
        {
            if (!jscb.CanExecute)
                return;
            new Task(() =>
            {
                // This is the only comment method that catches failures, so a failed reply still
                // answers the page instead of leaving the callback unanswered.
                try
                {
                    jscb.Execute(new CommentWL().Reply(param));
                }
                catch (Exception e)
                {
                    // The fixed comma-separated prefix is sent unchanged, and the exception is
                    // formatted into the {0} slot.
                    jscb.Execute("5,820,错误：程序内部错误,{0}".format(e));
                }
            }).Start();
        }



        public void dyMarkAsReply(IJavascriptCallback jscb, string param)
        {
            if (!jscb.CanExecute)
                return;
            new Task(() =>
            {
                jscb.Execute(new CommentWL().MarkAsReply(param));
            }).Start();
        }


        public void dyGetCardList(IJavascriptCallback jscb, string param)
        {
            if (!jscb.CanExecute)
                return;
            new Task(() =>
            {
                jscb.Execute(new CardWL().GetList(param));
            }).Start();

        }


        public void dyAddOrUpdateCard(IJavascriptCallback jscb, string param)
        {
            if (!jscb.CanExecute)
                return;
            new Task(() =>
            {
                jscb.Execute(new CardWL().AddOrUpdate(param));
            }).Start();
        }



        public void dyDelCard(IJavascriptCallback jscb, string param)
        {
            if (!jscb.CanExecute)
                return;
            new Task(() =>
            {
                new CardWL().DeleteRecords(param);
                // As with videos, the empty string only marks completion.
                jscb.Execute("");
            }).Start();
        }


        public void enterpriseReady()
        {
            new Task(() =>
            {
                // The task lets the script call return at once, and Invoke then hands
                // EnterpriseReady to parentForm so it runs on the form's thread.
                parentForm.Invoke(() =>
                {
                    parentForm.EnterpriseReady();
                });
            }).Start();
        }

        /// <summary>
        /// 企业通讯录提出下拉菜单的历史站点
        /// </summary>
        public void enterpriseLoadSitePage()
        {
            new Task(() =>
            {
                parentForm.Invoke(() =>
                {
                    parentForm.EnterpriseLoadSitePage();
                });
            }).Start();
        }

        /// <summary>
        /// 企业通讯录无站点的情况下添加站点
        /// </summary>
        public void enterpriseAddSite(string param)
        {
            new Task(() =>
            {
                parentForm.Invoke(() =>
                {
                    // param is passed through unchanged, and the form decides how to read it.
                    parentForm.EnterpriseAddSite(param);
                });
            }).Start();
        }

        /// <summary>
        /// 企业通讯录编辑站点
        /// </summary>
        public void enterpriseUpdateSite(string param)
        {
            new Task(() =>
            {
                parentForm.Invoke(() =>
                {
                    parentForm.EnterpriseUpdateSite(param);
                });
            }).Start();
        }

        public void enterpriseDelSite(string param)
        {
            new Task(() =>
            {
                parentForm.Invoke(() =>
                {
                    parentForm.EnterpriseDelSite(param);
                });
            }).Start();
        }

        public void enterpriseUpdateEnterpriseInfo(string param)
        {
            new Task(() =>
            {
                parentForm.Invoke(() =>
                {
                    parentForm.EnterpriseUpdateEnterpriseInfo(param);
                });
            }).Start();
        }

        /// <summary>
        /// 新建企业接口
        /// 也可以使用与邀请加入企业接口
        /// </summary>
        public void addEnterpriseVerify(string param)
        {
            new Task(() =>
            {
                parentForm.Invoke(() =>
                {
                    parentForm.AddEnterpriseVerify(param);
                });
            }).Start();
        }


        /// <summary>
        /// 更新企业接口
        /// </summary>
        public void editEnterpriseVerify(string param)
        {
            new Task(() =>
            {
                parentForm.Invoke(() =>
                {
                    parentForm.EditEnterpriseVerify(param);
                });
            }).Start();
        }

        public void getEnterpriseVerify()
        {
            new Task(() =>
            {
                parentForm.Invoke(() =>
                {
                    parentForm.GetEnterpriseVerify();
                });
            }).Start();
        }

        /// <summary>
        /// 查看共享协议
        /// </summary>
        public void enterpriseViewAgreements()
        {
            try
            {
                // This runs on the calling thread rather than on a task. An empty address ends the
                // method quietly, with no message to the user.
                string htmlfile = ImageWL.EnterpriseSharedAgreementUrl();
                if (string.IsNullOrEmpty(htmlfile))
                {
                    return;
                }
                // The address from ImageWL is used only as a presence check, and ViewAgreements is
                // invoked without it.
                parentForm.Invoke(EnterpriseProcesser.ViewAgreements);
            }
            catch (Exception ex)
            {
                // Any failure, whether in the address lookup or in the form, is shown in a message
                // box and is not returned to the page.
                MessageBox.Show("错误" + ex.ToString());
            }
        }
        public void enterpriseuploadImage(IJavascriptCallback callback, int istmp = 1, int thumb = 1)
        {
            // A null or closed callback ends the call before the form is touched.
            if (callback == null || !callback.CanExecute)
                return;
            // No task is started, so Invoke is reached directly from the calling thread. istmp and
            // thumb default to 1 when the page leaves them out.
            parentForm.Invoke(() =>
            {
                parentForm.uploadImage(callback, istmp, thumb);
            });
        }

        public void fastreplyGetGroups(IJavascriptCallback callback, string json)
        {
            
            // Unlike the dy methods, there is no null or CanExecute check before the task starts.
            new Task(() =>
            {
                // ExecuteRet sends a status of 200 and a fixed success message together with the
                // group list.
                callback.ExecuteRet(200, "获取成功", new CacheRWL<SQReplyGroupEx>().GetList(json));
            }).Start();
        }


        public void fastreplyAddGroups(IJavascriptCallback callback, string json)
        {

            new Task(() =>
            {
                // The result of Add goes back through plain Execute, without the status and
                // message that fastreplyGetGroups adds.
                callback.Execute(new CacheRWL<SQReplyGroupEx>().Add(json));
            }).Start();
     
        }
    }
}
