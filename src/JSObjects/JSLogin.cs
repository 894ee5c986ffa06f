/*
 * Exposes login-window actions to JavaScript running in a CefSharp browser. Each method wraps its
 * work in a try/catch that only logs failures, so the page never gets an error back. Calls that
 * touch the form are moved onto the form's UI thread, because the browser calls them from another
 * thread. saveProxy instead writes proxy settings straight to the local configuration.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects
{
    public partial class JSLogin
    {
        /// <summary>
        ///   登录窗体
        /// </summary>
        private FLogin parentForm;

        internal JSLogin(FLogin frm)
        {
            // Every method except OtherMethod and saveProxy acts on or through this form.
            parentForm = frm;
        }

        /// <summary>
        /// JavascriptIgnore keeps this empty method out of the members CefSharp exposes to the
        /// page.
        /// </summary>
        [JavascriptIgnore]
        public void OtherMethod()
        {
        }

        /// <summary>
        ///   登录
        /// </summary>
        /// <param name="json">用户名 密码 JSON</param>
        public void login(string json)
        {
            try
            {
                // BeginInvoke queues doLogin on the form's thread and returns at once, so the page
                // does not wait for the login; exceptions thrown later inside doLogin are not
                // caught by this block.
                parentForm.BeginInvoke(new Action(() => { parentForm.doLogin(json); }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSLogin->login" + ex);
            }
        }

        /// <summary>
        ///   取消登录
        /// </summary>
        public void cancelLogin()
        {
            try
            {
                // Only the form's Cancel property is set here, on the UI thread; nothing else is
                // stopped by this call.
                parentForm.InvokeOnUiThreadIfRequired(() => { parentForm.Cancel = true; });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSLogin->cancelLogin" + ex);
            }
        }

        /// <summary>
        ///   关闭窗体
        /// </summary>
        public void close()
        {
            try
            {
                parentForm.InvokeOnUiThreadIfRequired(() => { parentForm.Close(); });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSLogin->close" + ex);
            }
        }

        /// <summary>
        ///   忘记密码
        /// </summary>
        public void forgetPwd()
        {
            try
            {
                parentForm.InvokeOnUiThreadIfRequired(() => { CheckData.OpenBrowser(Editon.ForgetPassword); });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSLogin->forgetPwd" + ex);
            }
        }

        /// <summary>
        ///   注册账号
        /// </summary>
        public void signUp()
        {
            try
            {
                parentForm.InvokeOnUiThreadIfRequired(() => { CheckData.OpenBrowser(Editon.RegisterAccount); });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSLogin->signNow" + ex);
            }
        }

        public void saveProxy(string json)
        {
            try
            {
                // A body of "null" deserializes to null, which the check below turns into a silent
                // return.
                JObject jsonvals = JsonConvert.DeserializeObject<JObject>(json);
                if (jsonvals == null)
                {
                    return;
                }

                Dictionary<string, string> dics = new Dictionary<string, string>();

                // A missing key makes the indexer return null and ToString throw; the catch logs
                // it, and nothing is saved because the update runs only after all five values are
                // read.
                dics[Config.setproxy] = jsonvals[Config.setproxy].ToString();
                dics[Config.proxyip] = jsonvals[Config.proxyip].ToString();
                dics[Config.proxyport] = jsonvals[Config.proxyport].ToString();
                dics[Config.proxyuser] = jsonvals[Config.proxyuser].ToString();
                dics[Config.proxypwd] = jsonvals[Config.proxypwd].ToString();

                Config.UpdateLocalSetting(dics, 0);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSLogin->saveProxy" + ex);
            }
        }
    }
}
