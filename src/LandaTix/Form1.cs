/*
 * A test window drives an HTTP session against the server whose base address is held in the static
 * Config. Login posts JSON credentials and, only when the reply has status 200 and an "ack" of 0,
 * copies the returned identity and session values into Config and enables the other buttons, which
 * start disabled in the designer. Later handlers call the WithAuth helpers, so they can only run
 * after that state is filled. Each upload handler picks one file with a dialog, sends it as a
 * single file field in a form post, and checks the reply the same way.
 */
using LandaTix.Code;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LandaTix
{
    public partial class Form1 : Mi.UI.UIForm
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Form1()
        {
            // Builds the designer's controls first, then sets the frame appearance through
            // properties of the Mi.UI.UIForm base: icon, drag-resizing, shadow and a ControlLight
            // border on, and the built-in title, rounded corners and full-screen off.
            this.InitializeComponent();
            // 全局性Ui设置
            ShowIcon = true;
            ShowTitle = false;
            ShowDragStretch = true;
            ShowShadow = true;
            ShowRadius = false;
            ShowRect = true;

            RectColor = System.Drawing.SystemColors.ControlLight;
            ShowFullScreen = false;
        }
        /// <summary>
        /// Runs once when the form loads, before any button can be clicked. Every endpoint URL in
        /// this class is Config.ServerURL with a path appended, so the value set here is the prefix
        /// of all requests.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Form1_Load(object sender, EventArgs e)
        {
            // 设置服务器地址
            // 格式是 http://IP:Port
            LandaTix.Code.Config.ServerURL = "2019-03-13 16:28:25";
        }

        /// <summary>
        /// Limits the form's maximum size to the working area of the screen that holds it, then
        /// maximizes. The working area leaves out the taskbar, so the maximized window stops at it;
        /// on a 1920x1080 screen with a 40-pixel taskbar the box shows {Width=1920, Height=1040}.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void button1_Click(object sender, EventArgs e)
        {
            Screen srn;
            srn = Screen.FromControl(this);
            this.MaximumSize = new System.Drawing.Size(srn.WorkingArea.Width, srn.WorkingArea.Height);
            System.Drawing.Size sz = this.MaximumSize;
            MessageBox.Show(sz.ToString());
            this.WindowState = FormWindowState.Maximized;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnLogin_Click(object sender, EventArgs e)
        {
            // Login is the only request sent without the WithAuth helper, since no session exists
            // yet; the body is a JSON object of account, password, device and MAC fields.
            string url = Config.ServerURL + "/api/user/login";
            JObject jo = new JObject();
            // 账号
            jo["account"] = 100000;
            // 密码
            jo["pwd"] = "111111";
            jo["PLACEHOLDER_KEY"] = "PLACEHOLDER_VALUE";
            jo["voice_online"] = 1;
            // 设备类型
            jo["device"] = Config.ClientID;
            jo["userMac"] = Config.Mac;
            // 是否强制登录
            jo["force"] = string.Empty;
            // The reply is read only when the status is 200; any other status leaves every button
            // as it was.
            HttpResult result = Code.HttpModule.HttpPost(url, jo);
            System.Net.HttpStatusCode statusCode = result.StatusCode;
            if (statusCode == System.Net.HttpStatusCode.OK)
            {
                JObject retObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                // The server signals success with an "ack" of 0 inside the JSON body, separately
                // from the HTTP status.
                bool success = CheckData.Check_Int(retObject["ack"]) == 0;
                if (success)
                {
                    // AccountID gets the same literal that was sent as "account"; the remaining
                    // fields come from the reply's "data" object.
                    Config.AccountID = 100000;
                    Config.OperatorID = CheckData.Check_Int(retObject["data"]["uid"]);
                    Config.RoleID = CheckData.Check_Int(retObject["data"]["role_id"]);
                    Config.GroupID = CheckData.Check_Int(retObject["data"]["group_id"]);
                    Config.SID = (string)CheckData.Check_String(retObject["data"]["sid"]);
                    Config.HistoryPWD = (string)CheckData.Check_String(retObject["data"]["tunnel"]);
                    Config.ClientPWD = (string)CheckData.Check_String(retObject["data"]["pwd"]);
                    Config.AccountPermission = CheckData.Check_Long(retObject["data"]["permission"]);

                    // Login is switched off and Init, Poll, Logout and the four upload buttons are
                    // switched on, so no authenticated request can be sent before these Config
                    // fields hold a reply's values.
                    this.btnLogin.Enabled = false;
                    btnInit.Enabled = btnSyncCheck.Enabled = btnLogout.Enabled = true;
                    btnUploadImage.Enabled = btnUploadFile.Enabled = btnUploadVideo.Enabled = btnUploadVoice.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Posts an empty authenticated body to start a session. On an ack of 0 only HistoryPWD,
        /// RoleID and GroupID are replaced from the reply; the operator ID and SID from login stay
        /// as they were.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnInit_Click(object sender, EventArgs e)
        {
            string url = Config.ServerURL + "/api/session/init";
            HttpResult result = Code.HttpModule.HttpPost_WithAuth(url, null);

            System.Net.HttpStatusCode statusCode = result.StatusCode;
            if (statusCode == System.Net.HttpStatusCode.OK)
            {
                JObject jo = JsonConvert.DeserializeObject(result.Html) as JObject;
                bool success = CheckData.Check_Int(jo["ack"]) == 0;
                if (success)
                {
                    Config.HistoryPWD = (string)CheckData.Check_String(jo["data"]["tunnel"]);
                    // 设置RID和GID
                    // 新Session
                    LandaTix.Code.Config.RoleID = CheckData.Check_Int(jo["data"]["role_id"]);
                    LandaTix.Code.Config.GroupID = CheckData.Check_Int(jo["data"]["group_id"]);
                }
            }
        }

        private void btnPoll_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sends an authenticated logout and, on an ack of 0, re-enables Login and disables Init,
        /// Poll and Logout.
        /// </summary>
        private void btnLogout_Click(object sender, EventArgs e)
        {
            string url = Config.ServerURL + "/api/user/logout";
            HttpResult result = Code.HttpModule.HttpPost_WithAuth(url, null);

            System.Net.HttpStatusCode statusCode = result.StatusCode;
            if (statusCode == System.Net.HttpStatusCode.OK)
            {
                JObject retObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                bool success = CheckData.Check_Int(retObject["ack"]) == 0;
                if (success)
                {
                    this.btnLogin.Enabled = true;
                    btnInit.Enabled = btnSyncCheck.Enabled = btnLogout.Enabled = false;
                }
            }
        }


        /// <summary>
        /// Sends a chosen image to the header-image endpoint; the dialog filter comes from the
        /// resource string Res.Setting.String17. If the dialog is cancelled nothing is sent.
        /// </summary>
        private void btnUploadImage_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = Res.Setting.String17;
            string path;
            if ((ofd.ShowDialog() == DialogResult.OK))
            {
                path = ofd.FileName;

                string url = Config.ServerURL + "/api/user/update_header_img";

                // IsFile marks Value as a file path, so the form post sends the file itself under
                // this item rather than the path text.
                FormItem file = new FormItem()
                {
                    Value = path,
                    IsFile = true,
                };

                List<FormItem> form_data_list = new List<FormItem>()
            {
                // 系统API之更新文件当前文件的路径和文件名
                file,
            };

                // The list holds exactly one item, so each upload request carries a single file
                // and no other form fields.
                HttpResult result = Code.HttpModule.HttpFormPost_WithAuth(url, form_data_list);

                System.Net.HttpStatusCode statusCode = result.StatusCode;
                if (statusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject retObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                    bool success = CheckData.Check_Int(retObject["ack"]) == 0;
                    if (success)
                    {

                    }
                }

            }
        }

        /// <summary>
        /// Same flow as the image upload, but it targets the session video endpoint and takes its
        /// filter from Res.Setting.String54.
        /// </summary>
        private void btnUploadVideo_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Filter = Res.Setting.String54,
            };
            string path;
            if ((ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK))
            {
                path = ofd.FileName;

                string url = Config.ServerURL + "/api/session/upload_video";

                FormItem file = new FormItem()
                {
                    Value = path,
                    IsFile = true,
                };

                List<FormItem> form_data_list = new List<FormItem>()
            {
                // 系统API之更新文件当前文件的路径和文件名
                file,
            };

                HttpResult result = Code.HttpModule.HttpFormPost_WithAuth(url, form_data_list);

                System.Net.HttpStatusCode statusCode = result.StatusCode;
                if (statusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject retObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                    bool success = CheckData.Check_Int(retObject["ack"]) == 0;
                    if (success)
                    {

                    }
                }

            }
        }

        /// <summary>
        /// Same flow again for the session audio endpoint; the filter offers every file type, so
        /// any file can be chosen.
        /// </summary>
        private void btnUploadVoice_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "所有文件(*.*)|*.*";
            string path;
            if ((ofd.ShowDialog() == DialogResult.OK))
            {
                path = ofd.FileName;

                string url = Config.ServerURL + "/api/session/upload_audio";

                FormItem file = new FormItem()
                {
                    Value = path,
                    IsFile = true,
                };

                List<FormItem> form_data_list = new List<FormItem>()
                {
                    // 系统API之更新文件当前文件的路径和文件名
                    file,
                };

                HttpResult result = Code.HttpModule.HttpFormPost_WithAuth(url, form_data_list);

                System.Net.HttpStatusCode statusCode = result.StatusCode;
                if (statusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject retObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                    bool success = CheckData.Check_Int(retObject["ack"]) == 0;
                    if (success)
                    {

                    }
                }

            }
        }

        /// <summary>
        /// Same flow for the session file endpoint. No filter is set, so the dialog lists every
        /// file in the folder.
        /// </summary>
        private void btnUploadFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            string path;
            if ((ofd.ShowDialog() == DialogResult.OK))
            {
                path = ofd.FileName;

                string url = Config.ServerURL + "/api/session/upload_file";

                FormItem file = new FormItem()
                {
                    Value = path,
                    IsFile = true,
                };

                List<FormItem> form_data_list = new List<FormItem>()
                {
                    // 系统API之更新文件当前文件的路径和文件名
                    file,
                };

                // As in the other uploads, the reply is parsed only when the status is 200, and an
                // ack of 0 counts as success.
                HttpResult result = Code.HttpModule.HttpFormPost_WithAuth(url, form_data_list);

                System.Net.HttpStatusCode statusCode = result.StatusCode;
                if (statusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject retObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                    bool success = CheckData.Check_Int(retObject["ack"]) == 0;
                    if (success)
                    {
                    }
                }
            }
        }
    }
}
