/*
 * Hosts a Chromium browser that shows the local login page and runs the sign-in process behind it.
 * When the main frame finishes loading, the saved login list and local settings are read on a
 * worker thread and passed into the page through loadCache. doLogin runs on a worker thread: it
 * picks the server hosts, fills the Config URLs, posts the credentials to /login, and on success
 * stores the session in Config and the saved login list. LocalSetting is created in Load and is
 * needed by both paths. The Cancel flag is checked before any result reaches the UI.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Data;
using LandaTix.Code.Handlers;
using LandaTix.Code.JSObjects;
using LandaTix.Code.Models;
using LandaTix.Properties;
using Mi.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using static LandaTix.Code.Common.WinAPI;

namespace LandaTix.Forms
{
	public class FLogin : UIForm
	{
		/// <summary>
		/// Fills the form, and its scripts are run through ExecuteJavascript; it is internal, so
		/// other classes in the assembly can reach it as well.
		/// </summary>
		internal ChromiumWebBrowser webBrowser;
		private IContainer components = null;
		public FLogin()
		{
			this.Icon = (Icon)Res.Editon.Logo;
			this.InitializeComponent();
			this.Text = Res.Editon.AppTitle;

			// The saved language is passed to the page in the query string, so the page can choose
			// its strings before any cache arrives.
			this.webBrowser = new ChromiumWebBrowser("local://login/index.html?lang=" + Settings.Default.Language, null);
			this.webBrowser.Dock = DockStyle.Fill;
			this.webBrowser.MenuHandler = new MenuHandler();
			// The page reaches this form through the object named "ipc", a JSLogin that holds a
			// reference to this form.
			this.webBrowser.JavascriptObjectRepository.Register("ipc", new JSLogin(this), false, null);

			this.webBrowser.DragHandler = new DragDropHandler();
			// Sets up the message hook once the native browser window exists; see
			// ChromeBrowser_IsBrowserInitializedChanged.
			this.webBrowser.IsBrowserInitializedChanged += ChromeBrowser_IsBrowserInitializedChanged;
			this.webBrowser.FrameLoadEnd += WebBrowser_FrameLoadEnd;
			this.Controls.Add(this.webBrowser);

			this.ShowRadius = false;
			this.ShowShadow = true;
			this.ShowIcon = true;
			this.ShowTitle = false;
			this.ShowDragStretch = false;
			this.Padding = new Padding(1, 1, 1, 1);
			this.ShowRect = true;
			this.RectColor = SystemColors.ControlLight;

			// These are set after InitializeComponent, so they replace the designer's size.
			this.Width = 860;
			this.Height = 660;

			this.ShowInTaskbar = false;
			this.TopMost = true;
		}
		/// <summary>
		/// doLogin resets this to false. While it is true, the worker and its queued UI callbacks
		/// return without showing an error or setting DialogResult, so a pending result is dropped.
		/// </summary>
		public bool Cancel = false;
		/// <summary>
		/// Maps account id to the failure count the server last reported in description. It is only
		/// written and read inside doLogin's password branches.
		/// </summary>
		private Dictionary<long, int> PwdErrorRecord = new Dictionary<long, int>();
		/// <summary>
		/// Null until FLogin_Load runs; FrameLoadEnd and doLogin call it without a null check.
		/// </summary>
		private LocalSettingData LocalSetting = null;
		private void FLogin_Load(object sender, EventArgs e)
		{
			// Assigned here rather than in the constructor, so it exists by the time the page can
			// load.
			LocalSetting = new LocalSettingData();
		}
		private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
		{
			try
			{
				// Subframe loads are ignored, so loadCache runs once per page load.
				if (e.Frame.IsMain)
				{
					// Action.BeginInvoke runs the local reads on a thread-pool thread, keeping the
					// UI responsive.
					new Action(() =>
					{
						try
						{
							JObject cache = new JObject();

							List<LocalLoginItem> loginlist_cache = LocalSetting.GetLocalLoginList();
							// Account 0 settings serve before sign-in; doLogin replaces
							// Config.LocalSettings with the account's own settings after success.
							Config.LocalSettings = LocalSetting.GetLocalSetting(0);
							// An empty list is sent as null rather than [], so the page has one
							// case to check.
							cache.Add("loginlist", loginlist_cache == null || loginlist_cache.Count == 0 ? null : JToken.FromObject(loginlist_cache));
							cache.Add("pwdtips", Config.GetLocalSettingValue<int>("pwdtips"));
							cache.Add("localsetting", (string)Config.GetLocalSettingValue("localsetting"));
							cache.Add("updateflag", (string)Config.GetLocalSettingValue("updateflag"));
							cache.Add("expiredtime", (string)Config.GetLocalSettingValue("expiredtime"));
							cache.Add("culture", (string)Config.GetLocalSettingValue("culture"));

							// The script runs back on the UI thread, where the form's handle
							// belongs.
							this.BeginInvoke(new Action(() =>
							{
								this.webBrowser.ExecuteScriptAsync("loadCache(" + JsonConvert.SerializeObject(cache, Formatting.None) + ");");
							}));
						}
						catch (Exception ex)
						{
							LogHelper.Log("FrameLoadEnd:" + ex.ToString());
						}
					}).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("FrameLoadEnd:" + ex.ToString());
			}
		}
		private void ChromeBrowser_IsBrowserInitializedChanged(object sender, IsBrowserInitializedChangedEventArgs args)
		{
			if (args.IsBrowserInitialized == true)
			{
				// The interceptor sees the browser's native window messages, which WinForms mouse
				// events never receive.
				ChromeWidgetMessageInterceptor.SetupLoop(webBrowser, message =>
				{
					if (message.Msg == 0x201)
					{
						if (webBrowser.DragHandler != null && ((DragDropHandler)webBrowser.DragHandler).draggableRegion != null)
						{
							// For 0x201, LParam packs the click point; Point(int) takes x from the
							// low 16 bits and y from the high 16 bits.
							Point pos = new Point(message.LParam.ToInt32());
							// A press inside draggableRegion is handed to the form through
							// ReleaseCapture and SendHandleMessage, so the borderless window can
							// be moved from the page.
							if (((DragDropHandler)webBrowser.DragHandler).draggableRegion.IsVisible(pos) == true)
							{
								ReleaseCapture();
								SendHandleMessage();
								return;
							}
						}
					}
				});
			}
		}
		public void SendHandleMessage()
		{
			// The interceptor callback can arrive off the UI thread, so the send is marshalled.
			// The InvokeRequired check re-enters this method through Invoke if the form's thread
			// still differs.
			this.webBrowser.InvokeOnUiThreadIfRequired(() =>
			{
				if (this.InvokeRequired == true)
				{
					this.Invoke(new SendHandleMessageDelegate(SendHandleMessage), new object[0]);
					return;
				}
				SendMessage(this.Handle, 0xA1, 0x02, 0);
			});
		}
		public delegate void SendHandleMessageDelegate();
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern bool ReleaseCapture();
		/// <summary>
		/// json is the LocalLoginItem sent by the page. The window check runs on the calling
		/// thread, and everything else runs on a worker thread.
		/// </summary>
		public void doLogin(string json)
		{
			Cancel = false;
			var loginitem = JsonConvert.DeserializeObject<LocalLoginItem>(json);
			ErrorCodeItem error = new ErrorCodeItem();
			// An existing window whose title is the formatted app title, account id and name means
			// this operator is already signed in, so the error is shown and no request is made.
			var window = FindWindow(null, string.Format(Res.Main.String8, Res.Editon.AppTitle, loginitem.accountid, loginitem.name));
			if (window != 0)
			{
				error.tip = string.Format(Res.Main.String9, loginitem.name);
				this.ExecuteJavascript("showError(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
				return;
			}
			new Action(() =>
			{
				try
				{
					string ret = string.Empty;
					bool success = false;

					string localpwd = this.LocalSetting.GetLocalLoginPassword(loginitem.accountid, loginitem.name);
					// A saved entry sends back the stored string, which matches localpwd and is
					// sent unchanged. A newly typed password differs from it and is hashed first.
					if (string.IsNullOrEmpty(localpwd) || string.Compare(loginitem.password, localpwd) != 0)
					{
						loginitem.password = Encryption.EncryptWithMD5(loginitem.password);
					}
					Config.SetProxy();

					JObject cfg = null;
					string host = string.Empty;
					string clienthost = string.Empty;
					string statichost = string.Empty;
					string apihost = string.Empty;
					string updateurl = string.Empty;
					string tip = string.Empty;
					DSItem dsitem = null;
					DSData dsdata = new DSData();
					bool ssl = false;

					// Host choice goes in this order: the edition's fixed server, then the demo
					// host for the listed account ids, then the DS item for the account.
					if (!string.IsNullOrEmpty(Res.Editon.ServerHost))
					{
						host = Res.Editon.ServerHost;
					}
					else if (loginitem.accountid == 100162 || loginitem.accountid == 100005 || loginitem.accountid == 100000 || loginitem.accountid == 100001)
					{
						host = "demo.chat.example";
						apihost = host;
						clienthost = host;
						statichost = host;
					}
					else
					{
						dsitem = (DSItem)dsdata.GetDSItem(loginitem.accountid);
						if (dsitem == null)
						{
							// The DS item is fetched when none is cached. The ticks parameter
							// makes every request URL unique.
							string dsurl = Res.Editon.DSServer + "?name=" + HttpUtility.UrlEncode(loginitem.name) + "&clientid=" + HttpUtility.UrlEncode(Config.ClientID) + "&accountid=" + loginitem.accountid.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
							HttpResult dsresult = HttpModule.HttpGet(dsurl);
							if (dsresult.StatusCode != HttpStatusCode.OK)
							{
								this.BeginInvoke(new Action(() =>
								{
									error.tip = Res.Login.String1;
									this.ExecuteJavascript("showError(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
								}));
								return;
							}
							cfg = JsonConvert.DeserializeObject(dsresult.Html) as JObject;
							// The fetch aborts when the body is not a JSON object or its fail
							// field is true.
							if (cfg == null || CheckData.Check_Bool(cfg["fail"]))
							{
								LogHelper.Log("GetDSItem:" + ret);
								this.BeginInvoke(new Action(() =>
								{
									error.code = ret;
									error.tip = Res.Login.String4;
									this.ExecuteJavascript("showError(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
								}));
								return;
							}
							dsitem = cfg["server"].ToObject<DSItem>();
							// Cached, so later logins for this account skip the fetch.
							new DSData().AddDSItem(dsitem);
						}
					}
					if (dsitem != null)
					{
						host = dsitem.host;
						clienthost = dsitem.clienthost;
						// An empty statichost or apihost falls back to host.
						statichost = string.IsNullOrEmpty(dsitem.statichost) ? host : dsitem.statichost;
						apihost = string.IsNullOrEmpty(dsitem.apihost) ? host : dsitem.apihost;
						updateurl = dsitem.updateurl;
						ssl = dsitem.ssl == 1;
					}

					LandaTix.Code.Config.WebURL = "http://" + host + ":8080";
					LandaTix.Code.Config.APIURL = "http://" + (string.IsNullOrEmpty(apihost) ? host : apihost) + ":8080";
					LandaTix.Code.Config.ServerURL = "http" + (ssl ? "s" : "") + "://" + (string.IsNullOrEmpty(clienthost) ? host : clienthost) + ":8080";
					LandaTix.Code.Config.FaceURL = "http" + (ssl ? "s" : "") + "://" + host + ":8080";
					LandaTix.Code.Config.StaticFileHost = statichost;
					LandaTix.Code.Config.UpdateURL = updateurl;

					JObject loginreq = new JObject();
					loginreq["accountid"] = loginitem.accountid;
					loginreq["name"] = loginitem.name;
					loginreq["password"] = loginitem.password;
					loginreq["status"] = loginitem.status;
					loginreq["clientid"] = Config.ClientID;
					loginreq["mac"] = Config.Mac;
					// Dots are removed, so "1.2.3" is sent as "123".
					loginreq["version"] = Config.AppVersion.Replace(".", "");
					HttpResult loginres = HttpModule.HttpPost(Config.ServerURL + "/login", loginreq);

					if (loginres.StatusCode != HttpStatusCode.OK)
					{
						// A failed request with a DS item older than five minutes deletes the DS
						// file, so the next attempt fetches fresh hosts. A newer item is kept.
						if (dsitem != null && dsitem.createtime.AddMinutes(5) < DateTime.Now)
						{
							dsdata.RemoveDSFile();
						}
						error.tip = Res.Login.String1;
					}
					else
					{
						cfg = JsonConvert.DeserializeObject(loginres.Html) as JObject;
						// Checked again after the network round trip, because the wait may be
						// long.
						if (this.Cancel == true) return;
						if (cfg == null)
						{
							error.tip = Res.Login.String2;
						}
						else
						{
							// The numeric error field is cast straight to the enum; only success
							// stores a session.
							Code.Enums.EnumErrorCode enumnum = (Code.Enums.EnumErrorCode)CheckData.Check_Int(cfg["error"]);
							if (enumnum == Code.Enums.EnumErrorCode.success)
							{
								JToken data = cfg["data"];
								LandaTix.Code.Config.AccountID = loginitem.accountid;
								LandaTix.Code.Config.OperatorName = (string)loginitem.name;
								LandaTix.Code.Config.LoginStatus = loginitem.status;
								// The session details from data are copied into static Config,
								// where the rest of the app reads them.
								LandaTix.Code.Config.SID = (string)CheckData.Check_String(data["sid"]);
								LandaTix.Code.Config.AccountPermission = CheckData.Check_Long(data["permission"]);
								LandaTix.Code.Config.HistoryPWD = (string)CheckData.Check_String(data["historypwd"]);
								LandaTix.Code.Config.OperatorInfo = JsonConvert.DeserializeObject<OperatorItem>(data["operator"].ToString());
								LandaTix.Code.Config.OperatorID = LandaTix.Code.Config.OperatorInfo.id;
								LandaTix.Code.Config.RoleID = LandaTix.Code.Config.OperatorInfo.roleid;
								LandaTix.Code.Config.RolePermission = CheckData.Check_Long(data["permission_role"]);
								LandaTix.Code.Config.GroupID = LandaTix.Code.Config.OperatorInfo.groupid;
								LandaTix.Code.Config.RobotID = CheckData.Check_Int(data["robotid"]);
								LandaTix.Code.Config.RobotName = (string)CheckData.Check_String(data["robotname"]);
								LandaTix.Code.Config.RobotSignature = (string)CheckData.Check_String(data["robotsignature"]);
								LandaTix.Code.Config.RobotAvatar = (string)CheckData.Check_String(data["robotavatar"]);
								LandaTix.Code.Config.CustomerFields = (string)CheckData.Check_String(data["customerfields"]);
								LandaTix.Code.Config.CustomerFollowState = (string)CheckData.Check_String(data["customerfollow"]);
								LandaTix.Code.Config.DataAccessSecretEnable = CheckData.Check_Int(data["data_access_secret_enable"]);
								LandaTix.Code.Config.DataAccessSecret = (string)CheckData.Check_String(data["dataaccesssecret"]);
								LandaTix.Code.Config.DataAccessPages = (string)CheckData.Check_String(data["dataaccesspages"]);
								// savepwd replaces the password before saving. It becomes the
								// localpwd that is compared on the next login.
								loginitem.password = (string)CheckData.Check_String(data["savepwd"]);
								loginitem.logintime = DateTime.Now;
								loginitem.avatar = LandaTix.Code.Config.OperatorInfo.avatar;
								this.LocalSetting.AddLocalLoginItem(loginitem);
								// Replaces the account 0 settings loaded in FrameLoadEnd.
								LandaTix.Code.Config.LocalSettings = this.LocalSetting.GetLocalSetting(loginitem.accountid);
								success = true;
							}
							else
							{
								error.tip = Res.Login.String1;
								error.code = (string)CheckData.Check_String(cfg["error"]);
								error.description = (string)CheckData.Check_String(cfg["description"]);
								if (enumnum == Code.Enums.EnumErrorCode.param_error)
								{
									tip = Res.Login.String3;
								}
								else if (enumnum == Code.Enums.EnumErrorCode.server_error)
								{
									tip = Res.Login.String9;
								} //网站出错
								else if (enumnum == Code.Enums.EnumErrorCode.account_expired)
								{
									tip = Res.Login.String5;
								}//账号已过期
								else if (enumnum == Code.Enums.EnumErrorCode.account_invalid)
								{
									tip = Res.Login.String4;
								} //账户不存在
								else if (enumnum == Code.Enums.EnumErrorCode.loginname_invalid)
								{
									tip = Res.Login.String6;
								}
								else if (enumnum == Code.Enums.EnumErrorCode.maxonline_error)
								{
									tip = Res.Login.String13;
								}//超出最大登陆在线数
								else if (enumnum == Code.Enums.EnumErrorCode.password_error)
								{
									tip = Res.Login.String7;
									// For password errors, description carries the failure count.
									// With "3", the record becomes 3 and String26 is shown,
									// formatted with 3.
									if (CheckData.Check_Int(error.description) > 0)
									{
										this.PwdErrorRecord[loginitem.accountid] = CheckData.Check_Int(error.description);
										if (this.PwdErrorRecord[loginitem.accountid] >= 3)
										{
											tip = string.Format(Res.Login.String26, PwdErrorRecord[loginitem.accountid]);
										}
									}
								}
								else if (enumnum == Code.Enums.EnumErrorCode.clientpwd_error)
								{
									// The count is recorded here, but the tip stays String7
									// whatever the count.
									if (CheckData.Check_Int(error.description) > 0)
									{
										this.PwdErrorRecord[loginitem.accountid] = CheckData.Check_Int(error.description);
									}
									tip = Res.Login.String7;
								}
								else if (enumnum == Code.Enums.EnumErrorCode.loginip_error)
								{
									tip = Res.Login.String10;
								}//登录IP受限制
								else if (enumnum == Code.Enums.EnumErrorCode.loginarea_error)
								{
									tip = Res.Login.String10;
								}//登录地区受限制
								else if (enumnum == Code.Enums.EnumErrorCode.pwdlocked_error)
								{
									tip = Res.Login.String25;
								}//因为输入错误密码多次账号已锁定
								else if (enumnum == Code.Enums.EnumErrorCode.ratelimit_error)
								{
									tip = Res.Login.String27;
								}//超出访问频率限制
								// Codes not matched above leave tip as it was declared, and that
								// value replaces String1.
								error.tip = tip;
							}
						}
					}

					if (this.Cancel == true) return;
					// BeginInvoke needs a live handle, so a closed form receives nothing.
					if (!this.IsHandleCreated || this.IsDisposed) return;
					this.BeginInvoke(new Action(() =>
					{
						// Checked again because Cancel may change between queueing and running.
						if (this.Cancel == true) return;
						if (success == false)
						{
							this.ExecuteJavascript("showError(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
						}
						else
						{
							// Setting DialogResult ends a ShowDialog call with OK; the failure
							// path leaves the form open.
							this.DialogResult = DialogResult.OK;
						}
					}));
				}
				catch (Exception exception_)
				{
					// Timeouts are found by their message text and get their own tip; other
					// messages are shown as they are.
					if (exception_.Message.IndexOf("timed out") > -1)
					{
						error.tip = Res.Login.String12;
					}
					else
					{
						error.tip = (exception_.Message);
					}
					if (!this.IsHandleCreated || this.IsDisposed) return;
					this.BeginInvoke(new Action(() =>
					{
						if (this.Cancel == false)
						{
							this.ExecuteJavascript("showError(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
						}
					}));
					LogHelper.Log("doLogin:" + exception_.ToString());
				}
			}).BeginInvoke(null, null);
		}
		/// <summary>
		/// Fire-and-forget: the script's result and any script error are not returned.
		/// </summary>
		public void ExecuteJavascript(string script)
		{
			this.webBrowser.ExecuteScriptAsync(script);
		}
		protected override void Dispose(bool disposing)
		{
			// components is never assigned in this form, so here only base.Dispose releases
			// anything.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// FLogin
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 27F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 650);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MinimumSize = new System.Drawing.Size(800, 650);
			this.Name = "FLogin";
			this.Text = "FLogin";
			this.Load += new System.EventHandler(this.FLogin_Load);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
