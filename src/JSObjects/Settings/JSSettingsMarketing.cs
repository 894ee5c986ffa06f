/*
 * Handlers on JSSettings for WeChat marketing actions that are invoked by name with a JSON string
 * and, in most cases, the name of a script function to answer. Every handler except
 * wechatViewWebPage wraps its work in Control.Invoke, with the try/catch inside the delegate.
 * Exceptions are therefore written through Log instead of leaving the handler. wechatBind parses
 * its JSON into a JSONRPCBox of BindWechatRequest, passes the typed params to
 * WechatBusiness.BindAccount, and reports the outcome only through LayoutForm.ShowMessage.
 * wechatViewWebPage runs on the calling thread and hands a non-blank URL to OpenBrowser.
 * wechatQrcode answers its callback through CallJS when it fails.
 */
using System;
using System.Web.Script.Serialization;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Wechat;
using LandaTix.Code.Models.Wechat.Request;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        
        #region 营销自动化
        /// <summary>
        /// 删除微信号绑定
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatDelAppid(string json)
        {
            // The whole body runs as a delegate passed to Control.Invoke. Because the try/catch
            // sits inside that delegate, an exception is handled where it occurs and does not come
            // back out of the Invoke call.
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    // Only the exception text is recorded here. Nothing is shown to the user, and
                    // no script function is called back.
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 绑定微信授权
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatBind(string json)
        {
            // Same shape as the other handlers: the work is passed to Control.Invoke and any
            // exception is caught inside the delegate. This handler has no callback parameter, so
            // its only visible result is the message box text.
            Control.Invoke(new Action(() =>
            {
                try
                {
                    // Parse builds the typed box from the raw JSON text. If Parse throws on bad or
                    // null input, control jumps to the catch below: the exception is logged and no
                    // message is shown.
                    JSONRPCBox<BindWechatRequest> box = new JSONRPCBox<BindWechatRequest>().Parse(json);
                    // Error is checked before @params is touched, so an error reply never reaches
                    // BindAccount. In C#, concatenating a null message adds nothing: an Error
                    // whose message is null shows the bare failure prefix.
                    if (box.Error != null)
                    {
                        LayoutForm.ShowMessage("绑定微信绑定授权失败，" + box.Error.message);
                    }
                    else
                    {
                        // BindAccount returns a bool that only chooses between the two fixed
                        // texts. A false result shows the generic failure message without a
                        // reason. An exception thrown by BindAccount is logged below, and no
                        // message appears.
                        LayoutForm.ShowMessage(WechatBusiness.BindAccount(box.@params) ? "绑定微信绑定授权成功。" : "绑定微信绑定授权失败。");
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only logged, so the user sees nothing. Compare the Error
                    // branch above, which does show a message.
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 更新公众账户启用状态
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatUpdOpen(string json)
        {
            // Takes only the JSON string, like wechatDelAppid and wechatBind. Any outcome would
            // reach the user through side effects, not through a callback.
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 第三方授权
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatThirdAuth(string callback)
        {
            // This handler takes a callback name but no JSON payload, unlike the handlers below
            // that take both.
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 应用级授权
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatAuthApp(string callback, string json)
        {
            // From here through wechatBatchUpdByOwner, almost every handler takes a callback name
            // followed by a JSON string. wechatViewWebPage, which takes only a URL, is the one
            // exception.
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 获取单个链接数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatWxampLinkGet(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 分组列表
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatGetGroups(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 添加微信分组
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatAddGroups(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 修改微信分组
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatUpdGroups(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 删除微信分组
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatDelGroups(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 媒体资料列表
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatGetMedia(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 添加微信媒体
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatAddMedia(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 修改微信媒体
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatUpdMedia(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 删除微信媒体
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatDelMedia(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 按分组修改媒体组数
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatUpdByGroupid(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 获取文章
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatArticle(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 添加微信图文消息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatAddArticle(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 修改微信图文消息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatUpdArticle(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 删除微信图文消息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatDelArticle(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 按分组修改图文数量
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatUpdArticleByGroupId(string callback, string json)
        {
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 打开微信网页
        /// </summary>
        /// <param name="url">网页地址</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatViewWebPage(string url)
        {
            // Unlike the other handlers, this method does not go through Control.Invoke. It runs
            // directly on whichever thread calls it.
            try
            {
                // A null, empty or whitespace-only URL is ignored without a log entry or a
                // message. For example, passing "   " does nothing.
                if (!string.IsNullOrWhiteSpace(url))
                {
                    OpenBrowser(url);
                }
            }
            catch (Exception ex)
            {
                // This is the only log line in these handlers with the method name as a prefix.
                // The other handlers log the bare exception text.
                Log("wechatViewWebPage：" + ex.ToString());
            }
        }

        /// <summary>
        /// 生成二维码
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatQrcode(string callback, string json)
        {
            // The callback name is inserted as written into the script text by string.Format. A
            // callback of "onQr" produces telsaren.onQr(""); when the handler fails.
            Control.Invoke(new Action(() =>
            {
                // On success nothing in this block calls the callback, so the page gets an answer
                // only on the failure path handled below.
                try
                {
                }
                catch (Exception ex)
                {
                    // This is the only handler here that answers its callback on failure: it calls
                    // the named function on the page's telsaren object with an empty string. The
                    // page has to treat that empty string as the error result. If CallJS itself
                    // throws, the log line below is not written and the exception leaves this
                    // catch.
                    CallJS(string.Format(@"telsaren.{0}("""");", callback));
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 微信粉丝列表
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatFans(string callback, string json)
        {
            // Follows the callback-and-JSON shape. On failure the exception is logged and the
            // named callback is not called, which differs from wechatQrcode above.
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    // The exception is recorded and swallowed. The page function named by callback
                    // is not told of the failure.
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 按黑名单装填修改微信粉丝
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatUpdByBlack(string callback, string json)
        {
            // Same pattern: the work is marshalled through Control.Invoke, and exceptions are
            // caught and logged inside the delegate.
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 移动微信粉丝标签
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatMoveWxTag(string callback, string json)
        {
            // Same pattern as the neighbouring handlers: callback name plus JSON string, with work
            // run through Control.Invoke.
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 添加微信粉丝标签
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void wechatBatchUpdByOwner(string callback, string json)
        {
            // The last handler in the region. It uses the same Invoke-wrapped try/catch, and a
            // failure only writes to the log.
            Control.Invoke(new Action(() =>
            {
                try
                {
                }
                catch (Exception ex)
                {
                    // As in the other callback handlers apart from wechatQrcode, a failure here
                    // leaves the callback uncalled. The page has to cope with getting no reply.
                    Log(ex.ToString());
                }
            }));
        }
        #endregion
    }
}
