using System.Windows.Forms;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Main;
using LandaTix.Code.Models;
using LandaTix.Res;
using Newtonsoft.Json;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 主页面的JS交互对象 (registered as JSCSharp)
        /// </summary>
        internal JSMain jsMain;

        private TopPanel _panel_top;
        private LeftPanel _panel_left;

        /// <summary>
        /// 顶栏: the page draws it; its actions run on this window.
        /// </summary>
        internal TopPanel panel_top { get { return _panel_top ?? (_panel_top = new TopPanel(this, jsMain)); } }

        /// <summary>
        /// 左栏: the page draws the session list; its lookups read the session cache.
        /// </summary>
        internal LeftPanel panel_left { get { return _panel_left ?? (_panel_left = new LeftPanel()); } }
    }

    /// <summary>
    /// 顶栏操作
    /// </summary>
    internal class TopPanel
    {
        private readonly FMain form;
        private readonly JSMain js;

        internal TopPanel(FMain form, JSMain js)
        {
            this.form = form;
            this.js = js;
        }

        /// <summary>
        /// 0:最大化 1:最小化 2:复原
        /// </summary>
        public void SetWindowState(int state)
        {
            form.WindowState = state == 0 ? FormWindowState.Maximized : state == 1 ? FormWindowState.Minimized : FormWindowState.Normal;
        }

        public void ShowForm(string name)
        {
            FormHelper.OpenForm(name);
        }

        /// <summary>
        /// 闲忙操作: the page's answer to wmcIntranet.Operator.SetStatus (the tray's and
        /// JSCSharp.StatusChange's script); the server decides the status.
        /// </summary>
        public void ChangeStatus(string status)
        {
            form.ReSetOperatorStatus((EnumOperatorStatus)CheckData.Check_Int(status));
        }

        public void SwitchLogin()
        {
            form.Logout(true);
        }

        public void Logout()
        {
            form.Logout();
        }

        public void Exit()
        {
            form.Exit();
        }

        /// <summary>
        /// 更换头像: the chosen picture is uploaded (JSMain.UploadFile).
        /// </summary>
        public void ChangeAvatar()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = Setting.String17 })
            {
                if (dialog.ShowDialog(form) == DialogResult.OK)
                {
                    js.UploadFile(dialog.FileName);
                }
            }
        }

        public void ChangeNickName(string name)
        {
            js.SetOperatorname(name);
        }

        /// <summary>
        /// 更新坐席信息: the page's fields (skill-group order and the like) over the logged-in operator's.
        /// </summary>
        public void UpdateOperatorInfo(string json)
        {
            if (Config.OperatorInfo != null)
            {
                JsonConvert.PopulateObject(json, Config.OperatorInfo);
            }
        }

        public void ChangePassword(string oldpwd, string newpwd)
        {
            js.ChangePassword(oldpwd, newpwd);
        }
    }

    /// <summary>
    /// 左栏查询
    /// </summary>
    internal class LeftPanel
    {
        public FCustomerInfo GetChatMissation(string visitorid)
        {
            return GetCustomerByVisitorId(visitorid);
        }

        public FCustomerInfo GetCustomerByVisitorId(string visitorid)
        {
            SessionItem session = SessionCacheManager.GetSessionItem(visitorid);
            return session == null ? null : new FCustomerInfo(session);
        }

        public FastreplyItem GetFastreplysendByReplyid(int replyid)
        {
            return FastReplyCacheManager.GetFastreplyItem(replyid);
        }
    }
}
