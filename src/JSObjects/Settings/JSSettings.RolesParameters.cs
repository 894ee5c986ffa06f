/*
 * 弹出式设置对话框中所有Javascript内容处理
 */ 

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Newtonsoft.Json;

using LandaTix.Code.Common;
using LandaTix.Code.DbTools.Module;
using LandaTix.Code.Helper;
using LandaTix.Code.ModuleControllers;
using LandaTix.Forms;

using CefSharp;

namespace LandaTix.Code.JSObjects.Settings {
    public partial class JSSettings {
        // 父窗体
        private FSettings parentForm;





        #region 树形权限模块

        /// <summary>
        /// 角色权限-添加根
        /// </summary>
        /// <param name="param"></param>
        public void roleAddRole(string param) {
            // "id":"{"name":"asasa","roletype":"1","remark":"asasas"}"
            Action act = () => {
                // 参数中没有父ID，代表添加一个根节点
                parentForm.rolepermissionAdd(param);
            };
            // The JSON carries no parent id, and the form treats a missing parent as a new root
            // role.
            BeginInvoke(act);
        }

        /// <summary>
        /// 角色权限-更新角色
        /// </summary>
        /// <param name="param"></param>
        public void roleUpdateRole(string param) {
            Action act = () => {
                parentForm.rolepermissionEdit(param);
            };
            BeginInvoke(act);
        }
        /// <summary>
        /// 角色权限-删除角色
        /// </summary>
        /// <param name="param"></param>
        public void roleDelRole(string param) {
            Action act = () => {
                parentForm.rolepermissionDel(param);
            };
            BeginInvoke(act);
        }

        /// <summary>
        /// 角色权限-加载角色权限
        /// </summary>
        /// <param name="id"></param>
        public void getRolePermission(string id) {
            Action act = () => {
                parentForm.rolepermissionGetRoleCts(id);
            };
            BeginInvoke(act);
        }

        #endregion 树形权限模块

        /// <summary>
        /// 安全中心已加载
        /// </summary>
        /// <param name="param"></param>
        public void securityReady(string param) {
            Action act = () => {
                parentForm.securityReady(param);
            };
            BeginInvoke(act);
        }


        #region 全局参数类方法

        /// <summary>
        /// 获取一个全局的参数值
        /// 根据前端传过来的参数名来获取参数值
        /// 如果参数不存在，
        /// 1、当传过来的参数为__time__指示系统获取系统时间
        /// 2、否则返回 false
        /// </summary>
        /// <param name="jscb"></param>
        /// <param name="param"></param>
        public void getParameter(IJavascriptCallback jscb, String param) {
            // Null or empty names return here with no reply to the page. A null jscb is read
            // before any null test, so this line needs a non-null callback.
            if (!jscb.CanExecute || string.IsNullOrEmpty(param))
                return;

            Action act = () => {
                // Only a whitespace-only name can reach this branch, because null and empty names
                // were already turned away above.
                if (param == null || param.Trim().Length == 0) {
                    if (jscb != null) {
                        // Sends false so the page learns that no value exists for a blank name.
                        jscb.ExecuteAsync(false);
                    }
                    return;
                }

                // Only "__time__" gets a value. Any other non-blank name is answered with false.
                if (param == "__time__") {
                    Model_SystemSetting ms = new Model_SystemSetting();
                    ms.code = "SYS_TIME";
                    ms.name = "系统时间";
                    ms.section = "GLOBAL";
                    string res = new JSSettingsController().GetSystemSettingComm(ms);
                    // Strips the exact success envelope {"code":0,"message":"操作成功","body":"…"} so
                    // only the body text is left. Any other reply keeps its wrapper, fails to
                    // parse below and is answered with false. The parse uses the current culture.
                    res = res.Replace("{\"code\":0,\"message\":\"操作成功\",\"body\":\"", "").Replace("\"}", "");
                    // 前端格式MM/dd/yyyy HH:mm:ss

                    DateTime parsed;
                    if (!DateTime.TryParse(res, out parsed)) {
                        if (jscb != null) {
                            jscb.ExecuteAsync(false);
                        }
                        return;
                    }
                    string time = parsed.ToString("MM/dd/yyyy HH:mm:ss");


                    // The reply uses the MM/dd/yyyy HH:mm:ss format the page expects. In a .NET
                    // custom format, "/" becomes the culture's date separator.
                    if (jscb != null) {
                        jscb.ExecuteAsync(time);
                    }
                } else if (jscb != null) {
                    jscb.ExecuteAsync(false);
                }
            };

            BeginInvoke(act);

        }

        #endregion 全局参数类方法

        /// <summary>
        /// 加载完成所有的微聊
        /// </summary>
        public void loadWeChat() {
            Action act = delegate () {
            };

            BeginInvoke(act);
        }

        /// <summary>
        /// 单个HTML页面已加载准备
        /// </summary>
        public void pageReady() {
            Action act = delegate () {
            };

            BeginInvoke(act);
        }



        /// <summary>
        /// 根据参数获取全数列表
        /// </summary>
        /// <param name="pms">传递给Java的参数</param>
        /// <returns></returns>
        public HttpResult GetSystemSettings(List<object> pms) {
            // 请求URL
            string url = Config.ServerURL + "/cmdSysSettings/getSystemSettings";
            return HttpModule.HttpPost_WithAuth(url, pms);
        }

        /// <summary>
        /// 根据参数获取全数列表
        /// 不带认证token，安全中心密码可用
        /// </summary>
        /// <param name="pms">传递给Java的参数</param>
        /// <returns></returns>
        public HttpResult GetSystemSettingsWithCpts(List<object> pms) {
            // 请求URL
            string url = Config.ServerURL + "/cmdSysSettings/getSystemSettingsWithCpts";
            // Uses the same authenticated post helper as GetSystemSettings; only the endpoint
            // differs.
            return HttpModule.HttpPost_WithAuth(url, pms);
        }

        /// <summary>
        /// 根据操作类型查找相应的参数配置
        /// </summary>
        /// <param name="pms">传递给Java的参数</param>
        /// <returns></returns>
        public HttpResult GetSystemSettingsByOp(List<object> pms) {
            // 请求URL
            string url = Config.ServerURL + "/cmdSysSettings/getSystemSettingsByOp";
            return HttpModule.HttpPost_WithAuth(url, pms);
        }

        /// <summary>
        /// 根据某个单一的URL加载系统参数
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns> 
        public HttpResult GetSystemSetting(object pm) {
            // 请求URL
            string url = Config.ServerURL + "/cmdSysSettings/getSystemSetting";
            return HttpModule.HttpPost_WithAuth(url, pm);
        }


        /// <summary>
        /// 保存参数配置
        /// </summary>
        /// <param name="pms"></param>
        /// <returns></returns>
        public HttpResult SaveSystemSettings(List<object> pms) {
            // 请求URL
            string url = Config.ServerURL + "/cmdSysSettings/saveSettings";
            return HttpModule.HttpPost_WithAuth(url, pms);
        }


        /// <summary>
        /// 保存参数值
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public HttpResult SaveSystemSetting(object pm) {
            // 请求URL
            string url = Config.ServerURL + "/cmdSysSettings/saveSetting";
            return HttpModule.HttpPost_WithAuth(url, pm);
        }


        /// <summary>
        /// 获取密码开启/关闭状态
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public HttpResult GetFunctionAuthCode(object pm) {
            // 请求URL
            string url = Config.ServerURL + "/cmdSysSettings/getFunctionAuthCode";
            return HttpModule.HttpPost_WithAuth(url, pm);
        }

        #region Settings图片和视频模块

        /// <summary>
        /// 上传一个图片到服务器上
        /// 后台回调 系统设置页面中的参数 单个参数时
        /// </summary>
        /// <param name="istmp">默认为1表示上传的图片为临时图片不需要收录到数据库，其它为正式图片需要收录到数据库中</param>
        /// <param name="thumb">默认为1表示生成缩略图</param>
        public void uploadImage(IJavascriptCallback callback, int istmp = 1, int thumb = 1) {
            // If the callback is missing or can no longer run, the form is never asked to upload.
            // The page then gets no result.
            if (callback == null || !callback.CanExecute)
                return;
            // 定义回调函数
            Action act = () => {
                parentForm.uploadImage(callback, istmp, thumb);
            };
            // Unlike the other entry points, this queues onto the form's UI thread through
            // Control.BeginInvoke and returns at once. The form later reports back through the
            // callback.
            parentForm.BeginInvoke(act);
        }

        #endregion Settings图片和视频模块

        #region 保存参数

        /// <summary>
        /// 保存设置参数
        /// </summary>
        /// <param name="callback">回调参数</param>
        public void saveSettingsWithCallback(IJavascriptCallback callback, string jsarray) {
            // If the callback is missing or dead, the save is skipped, because the form could not
            // report the result.
            if (callback == null || !callback.CanExecute)
                return;

            // 定义回调函数
            Action act = () => {
                parentForm.saveSettingsWithCallback(callback, jsarray);
            };

            BeginInvoke(act);
        }

        /// <summary>
        /// 保存设置参数
        /// </summary>
        /// <param name="callback">回调参数</param>
        public void saveSettingWithCallback(IJavascriptCallback callback, string json) {
            // Same rule as the list save: no usable callback means no save is attempted.
            if (callback == null || !callback.CanExecute)
                return;

            // 定义回调函数
            Action act = () => {
                parentForm.saveSettingWithCallback(callback, json);
            };

            BeginInvoke(act);
        }

        #endregion 保存参数

        // 构造
        internal JSSettings(FSettings frm) {
            // 保存上下文和设置对像
            parentForm = frm;
            currentObject = this;
        }
    }
}
