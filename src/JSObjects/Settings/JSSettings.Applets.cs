/*
 * Exposes applet calls to JavaScript through CefSharp as part of the JSSettings class, and each
 * one reports itself by showing an AMessageBox, mostly owned by parentForm, usually with the raw
 * param text. Methods that take an IJavascriptCallback first test CanExecute and return without
 * showing anything when it is false. The dialog is never shown on the calling path directly: most
 * methods use Task.Run, the three upload methods go through parentForm.SafeInvoke, and
 * appletsGetOperator uses delegate BeginInvoke. Apart from parentForm, no state is shared between
 * calls and no call order is required.
 */
using System;
using CefSharp;
using LandaTix.Forms;
using LandaTix.Code.CDefine;
using Newtonsoft.Json.Linq;
using MiUI;
using Newtonsoft.Json;
using Mi;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>查询设备的应用列表</summary>
        /// <param name="param">{pf:0;deviceid:'' }</param>
        public void appletsGetAppList(string param)
        {
            // Task.Run shows the dialog on a thread-pool thread, so this method returns to the
            // JavaScript caller without waiting for the box to close.
            Task.Run(() => {
                AMessageBox.Show("查询设备的应用列表", param, parentForm);
            });
        }

        /// <summary>查询设备的应用列表（返回数据精简，没有分类信息）</summary>
        /// <param name="param">{pf:0;deviceid:'' }</param>
        public void appletsGetAppListSimple(string param)
        {
            // Unlike the other methods, this one puts the owner form's Text in front of the fixed
            // message.
            Task.Run(() => {
                AMessageBox.Show(parentForm.Text+ "查询设备的应用列表（返回数据精简，没有分类信息）", param, parentForm);
            });
        }

        /// <summary>获取绑定设备用到的授权</summary>
        /// <param name="callback">callback :{data:{aid,appindentifier,appversion,
        /// authIndentifier,devicetype,pf}, success:true,message:""}</param>
        public void appletGetAuth(IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                // The callback argument is not used here, and the dialog shows only a fixed
                // message, not any data.
                AMessageBox.Show("应用绑定" , parentForm);
            });
        }

        /// <summary>绑定</summary>
        /// <param name="param">{authIndentifier:"",imei:"",deviceid:""} 
        /// 两个imei与deviceid必填一个</param>
        public void appletsBind(string param)
        {
            Task.Run(() =>
            {
                // The param string is joined straight onto the message, so whatever JSON the page
                // sends appears verbatim in the dialog.
                AMessageBox.Show("绑定" + param, parentForm);
            });
        }

        /// <summary>绑定解绑</summary>
        /// <param name="param">{imei:"",deviceid:""} 两个imei与deviceid任填一个</param>
        public void appletsUnBind(string param)
        {
            Task.Run(() =>
            {
                AMessageBox.Show("绑定解绑" + param, parentForm);
            });
        }

        /// <summary>小程序请求客户端更新，由客户端去调用小程序信息后再更新。</summary>
        /// <param name="callback">通过回调的返回结果完成后续操作</param>
        /// <param name="param">{appid:1}appid小程序的id</param>
        /// <remarks> 本地更新小程序的操作步骤：
        /// 1、获取授权认证appletGetAuth
        /// 2、获取小程序根据前面请求返回的授权认证调用此接口appletsUpdate({appid:1})获取下载路径一些其它信息
        /// 3、下载小程序新的资源包
        /// 4、覆盖小程序原本的资源文件
        /// 5、重载小程序
        /// </remarks>
        public void appletsUpdate(string param, IJavascriptCallback callback)
        {

            // CanExecute is false once the callback can no longer be run, and in that case the
            // request is dropped with no dialog.
            if (!callback.CanExecute)
            {
                return;
            }
            // The param goes to the three-argument Show form, so the dialog receives the fixed
            // message and the raw JSON as separate values.
            Task.Run(() =>
            {
                AMessageBox.Show("小程序请求客户端更新，由客户端去调用小程序信息后再更新", param, parentForm);
            });
            
        }

        /// <summary>获取小程序参数</summary>
        /// <param name="param">参数具体与返回值自行测试,这里回调是小程序的警告信息。
        /// </param>
        public void appletsGetParam(string param, IJavascriptCallback callback)
        {
            if (!callback.CanExecute)
            {
                return;
            }
            // Runs only after the CanExecute check, so an unusable callback means the param is
            // never shown.
            Task.Run(() =>
            {
                AMessageBox.Show("获取小程序参数：" + param, parentForm);
            });
        }

        /// <summary>设置小程序参数</summary>
        public void appletsSetParam(string param)
        {
            Task.Run(() =>
            {
                // Only the param text is passed besides the owner, so an empty string gives a
                // dialog with no message.
                AMessageBox.Show(param, parentForm);
            });
        }

        /// <summary>设置小程序参数回调</summary>
        /// <param name="param">{param:"xx"}</param>
        /// <param name="callback">callback:{data:null,errno:0,msg:"success"}</param>
        public void appletsSetParamCallBack(string param, IJavascriptCallback callback)
        {
            if (!callback.CanExecute)
            {
                return;
            }

            // Unlike its neighbours, this call passes no owner form to AMessageBox.Show.
            Task.Run(() =>
            {
                AMessageBox.Show(param);
            });
        }

        #region 小通信

        //*小通信头像相关接口***/

        /// <summary>查询头像列表</summary>
        /// <param name="callback">callback:{msg:"success",success:true,imglist:[{},{}]}</param>
        public void appletsGetAvatarList(string param, IJavascriptCallback callback)
        {
            if (!callback.CanExecute)
            {
                return;
            }
            // The avatar methods below all follow the same pattern: CanExecute gate, then a
            // Task.Run dialog with a fixed label and the param.
            Task.Run(() =>
            {
                AMessageBox.Show("查询头像列表", param, parentForm);
            });
        }

        /// <summary>设置头像</summary>
        /// <param name="param">{istmp:false,name:""}</param>
        /// <param name="callback">回调callback:{msg:"success",success:true}</param>
        public void appletsSetAvatar(string param, IJavascriptCallback callback)
        {
            if (!callback.CanExecute)
            {
                return;
            }
            Task.Run(() =>
            {
                AMessageBox.Show("设置头像", param, parentForm);
            });
        }

        /// <summary>删除头像</summary>
        /// <param name="param">{istmp:false, name:""}</param>
        /// <param name="callback">callback:{msg:"success",success:true}</param>
        public void appletsDelAvatar(string param, IJavascriptCallback callback)
        {
            if (!callback.CanExecute)
            {
                return;
            }

            Task.Run(() =>
            {
                AMessageBox.Show("删除头像", param, parentForm);
            });
        }

        /*
         * 小通信消息自动回复相关接口
         */

        /// <summary>获取小通信消息自动回复列表</summary>
        /// <param name="param">{ aid:1}</param>
        public void appletsGetAutoReplyList(string param)
        {
            // This method takes no callback, so it runs the dialog with no precondition.
            Task.Run(() =>
            {
                AMessageBox.Show("获取小通信消息自动回复列表", param, parentForm);
            });
        }

        /// <summary>添加小通信消息自动回复</summary>
        /// <param name="callback">callback:{msg:'success',success:true,keyvalue:[{}]</param>
        /// <param name="param">{ aid:1, keyword:"", replymsg:"", isrecevied: true}</param>
        public void appletsAddAutoReply(IJavascriptCallback callback, string param)
        {
            // Here the callback is the first parameter, the reverse of appletsDeleteAutoReply, so
            // the JavaScript side must pass its arguments in that order.
            if (!callback.CanExecute)
            {
                return;
            }

            Task.Run(() =>
            {
                AMessageBox.Show("添加小通信消息自动回复", param, parentForm);
            });
        }

        /// <summary>更新小通信消息自动回复</summary>
        /// <param name="callback">callback:{msg:'success',success:true,keyvalue:{}</param>
        /// <param name="param">{keyword:"",replymsg:"",matchtype:0,aid:1,isrecevied:true}</param>
        public void appletsUpdateAutoReply(IJavascriptCallback callback, string param)
        {
            if (!callback.CanExecute)
            {
                return;
            }
            Task.Run(() =>
            {
                AMessageBox.Show("更新小通信消息自动回复", param, parentForm);
            });

        }

        /// <summary>删除小通信消息自动回复</summary>
        /// <param name="param">{ aid:1,keyword:""}</param>
        /// <param name="callback">callback:{mag:'success',success:true}</param>
        public void appletsDeleteAutoReply(string param, IJavascriptCallback callback)
        {
            if (!callback.CanExecute)
            {
                return;
            }
            Task.Run(() =>
            {
                AMessageBox.Show("删除小通信消息自动回复", param, parentForm);
            });
        }

        /*上传会请临时文件图片的相关接口
         * 2001：原图；2002：缩略图；2003：截图；2004：gif；2007：文件截图；2008：文件
         */

        /// <summary>上传图片请求</summary>
        /// <param name="param">{isthumb:false,maxsize:1024}//0原图，1缩略图</param>
        /// <param name="callback">callback:{sucess:true,msg:"success"，data:{fileurl:"",imgid:"",imgmd5:"",message:"appletsUploadImgCallBack",
        /// time:1489390597854}}</param>
        public void appletsUploadImg(IJavascriptCallback callback, string param = "")
        {
            // These defaults apply when param is null, empty or whitespace: isthumb stays true and
            // maxsize stays 0.
            bool isthumb=true;
            int maxsize = 0;
            if (!callback.CanExecute)
            {
                return;
            }
            // The CanExecute check has already run, so JSON parsing only happens for a usable
            // callback.
            if (!String.IsNullOrWhiteSpace(param))
            {
                // DeserializeObject returns a JToken, and the cast throws if param is valid JSON
                // but not an object, for example "[1]". Invalid JSON throws before the cast.
                JObject jo = (JObject)JsonConvert.DeserializeObject(param);
                // The key names are computed at run time by Ix. If the key is missing, the indexer
                // yields null and Convert.ToBoolean(null) gives false, so "{}" turns isthumb from
                // true to false. Likewise Convert.ToInt32(null) gives maxsize 0.
                isthumb = Convert.ToBoolean(jo[119.Ix((int)node_utils.ExportFunEnum.語音轉寄語音MT)]);
                maxsize = Convert.ToInt32(jo[850.Ix((int)node_utils.ExportFunEnum.語音轉寄語音MT)]);
            }
            

            // Unlike the Task.Run methods, the upload methods hand the dialog to
            // parentForm.SafeInvoke.
            parentForm.SafeInvoke(() =>
            {
                AMessageBox.Show("上传图片请求", param, parentForm);
            });
        }

        /// <summary>小通信发语音请求</summary>
        /// <param name="callback">callback:{sucess:true,msg:"success"，data:{fileurl:"",imgid:"",imgmd5:"",
        /// message:"appletsUploadImgCallBack",time:1489390597854}}</param>
        public void appletsUploadVoice(IJavascriptCallback callback, int istmp = 0)
        {
            // The istmp argument is not read. Only the callback's CanExecute decides whether the
            // dialog appears.
            if (!callback.CanExecute)
            {
                return;
            }

            parentForm.SafeInvoke(() =>
            {
                AMessageBox.Show("小通信发语音请求", parentForm);
            });
        }

        /// <summary>小通信发视频请求</summary>
        /// <param name="callback">callback:{sucess:true,msg:"success"，data:{fileurl:"",imgid:"",imgmd5:"",
        /// message:"appletsUploadImgCallBack",time:1489390597854}}</param>
        public void appletsUploadVideo(IJavascriptCallback callback, int istmp = 0)
        {
            // Same gate and SafeInvoke route as appletsUploadVoice, differing only in the fixed
            // message.
            if (!callback.CanExecute)
            {
                return;
            }

            parentForm.SafeInvoke(() =>
            {
                AMessageBox.Show("视频上传请求", parentForm);
            });
        }

        /*
* 小通信获取当前操作员
*/

        /// <summary>获取操作员</summary>
        /// <param name="callback">callback:{data:{userid:操作员id,username:操作员name}, success:true,message:""}</param>
        public void appletsGetOperator(IJavascriptCallback callback)
        {
            // The operator request is dropped silently when the callback cannot run.
            if (!callback.CanExecute)
            {
                return;
            }
            // BeginInvoke on the Action starts it asynchronously. Passing null for both the
            // completion callback and the state means nothing waits for it or calls EndInvoke
            // afterwards.
            new Action(() =>
            {
                AMessageBox.Show("获取操作员", parentForm);
            }).BeginInvoke(null, null);
        }
        #endregion
    }
}
