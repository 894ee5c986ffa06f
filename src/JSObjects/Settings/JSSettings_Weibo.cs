/*
 * Bridges calls from the embedded browser page to native forms for Weibo and WeWork settings. Most
 * methods run inside FormHelper.MsgBoxInvork, fill a parameter object with the page's JSON, a
 * callback name and, in several cases, the owning parentForm, then pass it to
 * AssemblyWorker.Invork with a FormRequest value that selects the form to open. weiboUploadImage
 * works differently: it runs through parentForm, reads a chosen image, uploads it, pulls the image
 * URL out of the response text and reports back by running window.<callback>(json) in the
 * browser's main frame.
 */
using CefSharp;
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Mi.Util;
using Mi.UI;
using System.Web;
using LandaTix.Code.Base;
using LandaTix.Code.Common;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Settings {
  public partial class JSSettings {

    public void weiboAppKey(string callback) {
      FormHelper.MsgBoxInvork(() => {
      });
    }
    /// <summary>
    /// 获取微博列表
    /// </summary>
    /// <returns></returns>
    public void weiboGetList(string json) {
      // Only the raw json and the owning form are passed; unlike the other requests, no callback
      // name is set on the parameter.
      FormHelper.MsgBoxInvork(() => {
        var list = new WeiboListParam();
        list.json = json;
        list.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeiBoList_Form, list);
      });
    }
    /// <summary>
    /// 删除微博
    /// </summary>
    /// <returns></returns>
    public void weiboDel(string json) {
      FormHelper.MsgBoxInvork(() => {
      });
    }
    /// <summary>
    /// 绑定微博
    /// </summary>
    /// <returns></returns>
    public void weiboBind(string json) {
      FormHelper.MsgBoxInvork(() => {
        WeiBoBindParam param = new WeiBoBindParam();
        // The callback name is fixed here rather than taken from the caller, so the page must
        // expose a function with exactly this name to receive the bind result.
        param.callback = "miChat_weiboSettingsBind";
        param.json = json;
        param.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeiBoSettingsBind_Form, param);
      });
    }
    /// <summary>
    /// 获取微博帐号授权
    /// </summary>
    /// <returns></returns>
    public void weiboThirdAuth(string callback) {
      FormHelper.MsgBoxInvork(() => {
        // The parameter carries only the caller's callback; neither json nor parentForm is set for
        // the authorization form.
        WeiBoAccountParam param = new WeiBoAccountParam();
        param.callback = callback;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.UserAccount_Weibo_Auth_Form, param);
      });
    }

    /// <summary>
    /// 最新@我的微博
    /// </summary>
    /// <returns></returns>
    public void weiboGetStatusesMentions(string callback,string json) {
      FormHelper.MsgBoxInvork(() => {
        // Each of the mention, comment and reply requests below follows the same shape:
        // caller-supplied callback and json, plus parentForm, with only the parameter type and the
        // FormRequest value differing.
        WeiboStatusesMentionsParam param = new WeiboStatusesMentionsParam();
        param.callback = callback;
        param.json = json;
        param.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeiboStatusesMentions_Form, param);
      });
    }
    /// <summary>
    /// 最新@评论
    /// </summary>
    /// <returns></returns>
    public void weiboGetCommentsMentions(string callback, string json) {
      FormHelper.MsgBoxInvork(() => {
        WeiboCommentsMentionsParam param = new WeiboCommentsMentionsParam();
        param.callback = callback;
        param.json = json;
        param.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeiboCommentsMentions_Form, param);
      });
    }


    /// <summary>
    /// 获取当前登录用户最新的评论
    /// </summary>
    /// <returns></returns>
    public void weiboGetCommentsShow(string callback, string json) {
      FormHelper.MsgBoxInvork(() => {
        WeiboCommentsShowParam param = new WeiboCommentsShowParam();
        param.callback = callback;
        param.json = json;
        param.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeiboCommentsShow_Form, param);
      });
    }
    /// <summary>
    /// 创建一条评论
    /// </summary>
    /// <returns></returns>
    public void weiboCommentsCreate(string callback, string json) {
      FormHelper.MsgBoxInvork(() => {
        WeiboCommentsCreateParam param = new WeiboCommentsCreateParam();
        param.callback = callback;
        param.json = json;
        param.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeiboCommentsCreate_Form, param);
      });
    }


    /// <summary>
    /// 回复评论
    /// </summary>
    /// <returns></returns>
    public void weiboCommentsReply(string callback, string json) {
      FormHelper.MsgBoxInvork(() => {
        // The reply parameter type is nested inside FWeiboCommentsReply rather than being a
        // standalone type like the others.
        FWeiboCommentsReply.CommentsReplyParam param = new FWeiboCommentsReply.CommentsReplyParam();
        param.callback = callback;
        param.json = json;
        param.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeiboCommentsReply_Form, param);
      });
    }
    /// <summary>
    /// 获取微博记录
    /// </summary>
    /// <returns></returns>
    public void weiboGetRecord(string callback, string json) {
      FormHelper.MsgBoxInvork(() => {
        // WeiBoListParam is a different type from WeiboListParam used in weiboGetList, although
        // both differ only in letter case.
        WeiBoListParam param = new WeiBoListParam();
        param.callback = callback;
        param.json = json;
        param.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeiBoRecord_Form, param);
      });
    }


    #region 自动回复规则
    /// <summary>
    /// 获取参数
    /// </summary>
    /// <returns></returns>
    public void weiboGetParameters(IJavascriptCallback jscb, string param) {
      // A null callback or an empty param returns at once, so the page gets no reply at all; the
      // rule methods below use the same guard.
      if (jscb == null || string.IsNullOrEmpty(param)) {
        return;
      }
       
    }

    /// <summary>
    /// 加载自动回复规则
    /// </summary>
    /// <param name="jscb"></param>
    /// <param name="param"></param>
    public void weiboLoadAutoReplyRule(IJavascriptCallback jscb, string param) {
      if (jscb == null || string.IsNullOrEmpty(param)) {
        return;
      }
    }

    /// <summary>
    /// 获取指定规则
    /// </summary>
    /// <param name="jscb"></param>
    /// <param name="param"></param>
    public void weiboGetRuleModel(IJavascriptCallback jscb, string param) {
      if (jscb == null || string.IsNullOrEmpty(param)) {
        return;
      }
    }
    /// <summary>
    /// 修改规则
    /// </summary>
    /// <param name="jscb"></param>
    /// <param name="param"></param>
    public void weiboUpAutoReplyRule(IJavascriptCallback jscb, string param) {
      if (jscb == null || string.IsNullOrEmpty(param)) {
        return;
      }
    }
    /// <summary>
    /// 新增自动回复规则
    /// </summary>
    /// <param name="jscb"></param>
    /// <param name="param"></param>
    public void weiboAddAutoReplyRule(IJavascriptCallback jscb, string param) {
      if (jscb == null || string.IsNullOrEmpty(param)) {
        return;
      }
    }
    /// <summary>
    /// 删除自动回复规则
    /// </summary>
    /// <param name="jscb"></param>
    /// <param name="param"></param>
    public void weiboDelAutoReplyRule(IJavascriptCallback jscb, string param) {
      if (jscb == null || string.IsNullOrEmpty(param)) {
        return;
      }
    }
    #endregion


    /// <summary>
    /// 上传图片
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="istmp"></param>
    /// <param name="thumb"></param>
    public void weiboUploadImage(string callback, int istmp = 1, int thumb = 0) {
      // The whole dialog, upload and reply run through parentForm, and the dialog is shown with
      // that form as its owner.
      FormHelper.Invork(this.parentForm, () => {
        OpenFileDialog ofd = new OpenFileDialog();
        ofd.Filter = "图片|*.jpg;*.jpeg;*.gif;*.png;*.bmp";
        ofd.Multiselect = false;
        // If the user cancels, nothing is sent to the callback and the page hears nothing back.
        if (ofd.ShowDialog(parentForm) == DialogResult.OK) {
          using (var stream = ofd.OpenFile()) {
            // The file is read fully into memory; the length is cast to int for Read, which ties
            // the buffer size to the int range.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);

            var uploadResult = HttpUtil.HttpUploadFileForeign("https://si.sinaimg.cn/upload.php", buffer, ofd.SafeFileName, null);
            // The upload response is treated as text containing sinaimgurl('...'); splitting on
            // the opening marker and then on the closing "');" isolates the URL. For example, Data
            // "x sinaimgurl('pic1.jpg');" gives tt[1] = "pic1.jpg');" and then t1[0] = "pic1.jpg".
            var tt = uploadResult.Data.Split(new[] { "sinaimgurl(\'" }, StringSplitOptions.None);
            // When the opening marker is absent, tt has one element and t1 becomes empty, so the
            // check below fails instead of indexing past the end.
            var t1 = tt.Length > 1 ? tt[1].Split(new[] { "\');" }, StringSplitOptions.None) : new string[0];
            // Success needs both HTTP status 200 and the opening marker; if the closing marker is
            // missing, t1[0] is simply the whole text after the opening marker.
            if (uploadResult.Code == 200 && tt.Length > 1 && t1.Length > 0) {
              string url = t1[0];
              ResultJson resultJson = new ResultJson(200, "ok", url, "");
              string resJson = JsonConvert.SerializeObject(resultJson);
              // The serialized JSON is JavaScript-string-encoded so its quotes and backslashes
              // cannot end the single-quoted argument early; the callback name itself is inserted
              // as-is after window.
              string script = string.Format("javascript:window.{0}('{1}')", callback, HttpUtility.JavaScriptStringEncode(resJson));
              this.parentForm.Browser.HtmlCtrl.GetMainFrame().ExecuteJavaScriptAsync(script);
            } else {
              // On failure the page receives code 500 with the localized LAB_1120 text in the last
              // field, and the same text is also shown in a native message box.
              ResultJson resultJson = new ResultJson(500, "error", "", Lib.Local.Get("LAB_1120"));
              string resJson = JsonConvert.SerializeObject(resultJson);
              string script = string.Format("javascript:window.{0}('{1}')", callback, HttpUtility.JavaScriptStringEncode(resJson));
              this.parentForm.Browser.HtmlCtrl.GetMainFrame().ExecuteJavaScriptAsync(script);
              // The message box is queued through parentForm after the failure script has been
              // dispatched to the browser.
              FormHelper.Invork(this.parentForm, () => {
                Lib.Instance.PublicMethods.MsgBoxShow(Lib.Local.Get("LAB_1120"), Lib.Local.Get("LAB_1040"));
              });
            }
          }
        }
      });
    }

    /// <summary>
    /// The WeWork requests mirror the Weibo ones, but this list request passes only json, without a
    /// callback or parentForm.
    /// </summary>
    public void weworkGetList(string json) {
      FormHelper.MsgBoxInvork(() => {
        var list = new WeWorkListParam();
        list.json = json;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeWorkList_Form, list);
      });
    }
    /// <summary>
    /// Deletion reuses WeWorkListParam and differs from listing only in the FormRequest value
    /// passed.
    /// </summary>
    public void weworkDel(string json) {
      FormHelper.MsgBoxInvork(() => {
        var list = new WeWorkListParam();
        list.json = json;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeWork_Del_Form, list);
      });
    }
    public void weworkBind(string json) {
      FormHelper.MsgBoxInvork(() => {
        WeWorkBindParam param = new WeWorkBindParam();
        // As with the Weibo bind, the callback name is fixed, so the page must define
        // miChat_weWorkSettingsBind to receive the result.
        param.callback = "miChat_weWorkSettingsBind";
        param.json = json;
        param.parentForm = this.parentForm;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeWorkSettingsBind_Form, param);
      });
    }
    /// <summary>
    /// 授权应用
    /// </summary>
    /// <param name="callback"></param>
    public void weworkThirdAuth(string callback) {
      FormHelper.MsgBoxInvork(() => {
        // WeWorkBindParam is reused for authorization with only the caller's callback set; no json
        // is passed.
        WeWorkBindParam param = new WeWorkBindParam();
        param.callback = callback;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeWork_Auth_Form, param);
      });
    }

    /// <summary>
    /// 获取授权应用的群列表
    /// </summary>
    /// <returns></returns>
    public void weworkGetGroups(string callback, string json) {
      FormHelper.MsgBoxInvork(() => {
        // The group list request carries the callback and json but not parentForm, unlike the
        // comparable Weibo requests.
        WeWorkGroupListParam param = new WeWorkGroupListParam();
        param.callback = callback;
        param.json = json;
        AssemblyWorker.Invork(AssemblyWorker.FormRequest.WeWork_Groups_Form, param);
      });
    }
  }
}
