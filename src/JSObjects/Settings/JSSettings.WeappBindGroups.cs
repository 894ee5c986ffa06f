/*
 * Turns page requests into work on the host side. applyOpen reads a route prefix from the page and
 * rebuilds the path from values held in Config and ConfigHelper. It may hide the moments notice or
 * open an account chat on the way, and then opens the result in the default browser. Every other
 * method queues its call on the thread pool and passes its arguments unchanged to the same-named
 * MainForm method of ChatAction, so the page's call returns before that work runs.
 */
using LandaTix.Code.HttpPackage;

using System;
using System.Threading;
using System.Windows.Forms;
using AppContext = LandaTix.Code.HTMLGUI.ChatAction;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 打开指定页面
        /// </summary>
        public void applyOpen(string data)
        {
            try
            {

                // Each flag is a case-sensitive prefix test at index 0, so "/room/x" matches but
                // "/Room/x" or " /room/x" does not. A null data throws here, and the catch below
                // logs it.
                bool isQrCode = data.IndexOf("/qrcode/") == 0;
                bool isInvite = data.IndexOf("/invite/") == 0;
                bool isRoom = data.IndexOf("/room/") == 0;
                bool isUserHead = data.IndexOf("/userhead/") == 0;
                bool isMoments = data.IndexOf("/moments") == 0;
                bool isResetOpenID = data.IndexOf("/resetOpenID") == 0;
                bool isForget = data.IndexOf("/forget") == 0;
                bool isPublishMoments = data.IndexOf("/publishMoments") == 0;
                bool isNewMsgIndex = data.IndexOf("/newMsgIndex") == 0;
                bool isOpen = data.IndexOf("/open") == 0;
                bool isWeapp = data.IndexOf("/weapp") == 0;
                bool isMeAccount = data.IndexOf("/meAccount") == 0;
                bool isPasswordCode = data.IndexOf("/passwordCode") == 0;

                // The first matching branch wins. Any suffix the page sent is thrown away and
                // replaced from Config: "/room/abc" becomes "/room/" plus RoomOpenID. Input that
                // matches no prefix is left as it is and still opened below.
                if (isMeAccount)
                {
                    data = "/meaccount/" + Config.AccountID + AESHelper.AESEncrypt(Config.AccountPassword) + ConfigHelper.UserCenterOpenID + "/" + Config.OperatorName;
                }
                else if (isQrCode)
                {
                    data = "/qrcode/" + Config.QRCodeContent;
                }
                else if (isPasswordCode)
                {
                    // The tail is "1" when the stored password is the empty string, otherwise the
                    // encrypted password. A null password takes the encrypt branch.
                    data = "/passwordcode/";
                    //如果密码为空，则进入填写密码界面
                    if (Config.AccountPassword == "")
                    {
                        data += "1";
                    }
                    else
                    {
                        data += AESHelper.AESEncrypt(Config.AccountPassword);
                    }
                }
                else if (isInvite)
                {
                    data = "/invite/" + Config.InviteURL;
                }
                else if (isRoom)
                {
                    data = "/room/" + Config.RoomOpenID;
                }
                else if (isUserHead)
                {
                    data = "/userhead/";
                    // With no current user the path stays "/userhead/" with nothing after it.
                    if (Config.CurrentUser != null)
                    {
                        data += Config.CurrentUser.fromid;
                    }
                }
                else if (isResetOpenID)
                {
                    data = "/edit_openid";
                }
                else if (isForget)
                {
                    data = "/forget";
                    // The notice is hidden only while the unread inform count is above zero. The
                    // path is "/forget" either way.
                    if (Config.UnreadMomentsInformCount > 0)
                    {
                        HideMomentsNotice();
                    }
                }
                else if (isMoments)
                {
                    data = "/moments";

                    if (LocalDataDAO.Instance.GetMomentUnreadList(true).Count > 0)
                    {
                        HideMomentsNotice();
                    }
                }
                else if (isNewMsgIndex)
                {
                    // Only IconState 4 leads to "/editicon". Every other value, including unset,
                    // leads to "/newmsgindex". A null AccountInfo throws and is logged.
                    if (ConfigHelper.AccountInfo.IconState == 4)
                    {
                        data = "/editicon";
                    }
                    else
                    {
                        data = "/newmsgindex";
                    }
                }
                else if (isPublishMoments)
                {
                    data = "/publish";
                }
                else if (isOpen)
                {
                    // The id is taken from the text after "_o_=". With no marker, IndexOf gives -1
                    // and -1 + 4 = 3, so "/open" yields Substring(3) = "en". The chat opens only
                    // when Oassl returns non-blank text, but the path becomes "/open" in every
                    // case.
                    string openid = MiChat.Win.HelperCls.OpenSSlHelper.Oassl(data.Substring(data.IndexOf("_o_=") + 4));
                    data = "/open";
                    if (!string.IsNullOrWhiteSpace(openid))
                    {
                        OpenOfficialAccount.Instance.OpenOfficialAccountChat(openid);
                    }
                }
                else if (isWeapp)
                {
                    data = "/weapp/" + Config.AccountID.ToString() + "/" + Config.OperatorName + "/";
                }


                // Every branch sets a non-empty path. So this is false only for an empty input,
                // which matches no prefix and opens nothing.
                if (!string.IsNullOrEmpty(data))
                {
                    // The URL is plain concatenation of the MiURL_2 setting, HttpURL.AbsoluteUri
                    // and the path, with no separator added.
                    math.Runtime.NativeMethod_Srv.OpenURLDefault(LandaTix.Properties.Settings.Default.MiURL_2 + HttpURL.AbsoluteUri + data);
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the page gets no sign that nothing was opened.
                TraceLogHelper.WriteLog("打开自动页面异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取小程序组
        /// </summary>
        public void weappGetList(string json)
        {
            // The page's call returns as soon as the work is queued. WeappGetList then runs on a
            // pool thread, not the interface thread, and its result can reach the page only
            // through MainForm.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.WeappGetList(json);
            });
        }

        /// <summary>
        /// 解绑小程序
        /// </summary>
        public void unbindWeapp(string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.UnbindWeapp(json);
            });
        }

        /// <summary>
        /// 修改小程序
        /// </summary>
        public void updateWeapp(string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.UpdateWeapp(json);
            });
        }

        /// <summary>
        /// 绑定小程序
        /// </summary>
        public void weappBind(string param)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.WeappBind(param);
            });
        }

        /// <summary>
        /// 第三方授权
        /// </summary>
        public void weappThirdAuth(string callback)
        {
            // The callback is a script function name passed on as a string, not a callable object.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.WeappThirdAuth(callback);
            });
        }
        /// <summary>
        /// 获取小程序参数
        /// </summary>
        public void weappGetParam()
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.WeappGetParam();
            });
        }

        /// <summary>
        /// 更新小程序
        /// </summary>
        public void weappUpdOpen(string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.WeappUpdOpen(json);
            });
        }

        #region 微信小程序组

        /// <summary>
        /// 获取页面组
        /// </summary>
        public void weappGetGroups(string callback, string json)
        {
            // The group and media methods pass the callback name first and the JSON second, in the
            // order MainForm expects.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.GetGroups(callback, json);
            });
        }

        /// <summary>
        /// 新增组
        /// </summary>
        public void weappAddGroups(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.AddGroups(callback, json);
            });
        }

        /// <summary>
        /// 更新组
        /// </summary>
        public void weappUpdGroups(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.UpdateGroups(callback, json);
            });
        }

        /// <summary>
        /// 删除组
        /// </summary>
        public void weappDelGroups(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.DelGroups(callback, json);
            });
        }
        #endregion


        #region 素材
        /// <summary>
        /// 获取素材组
        /// </summary>
        public void weappGetMedia(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.GetMedia(callback, json);
            });
        }

        /// <summary>
        /// 新增素材
        /// </summary>
        public void weappAddMedia(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.AddMedia(callback, json);
            });
        }

        /// <summary>
        /// 更新素材
        /// </summary>
        public void weappUpdMedia(string callback, string json)
        {
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                AppContext.MainForm.UpdMedia(callback, json);
            });
        }
        #endregion
    }
}
