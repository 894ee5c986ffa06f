using System.Collections.Generic;
using CefSharp;
using LandaTix.Code.Models;

namespace LandaTix.Code.Socket
{
    /// <summary>
    /// 命令
    /// </summary>
    public enum SocketCmd
    {
        fastreplySearch
    }

    /// <summary>
    /// 应答码
    /// </summary>
    public enum ReplyCode
    {
        ok = 0,
        error = 1
    }

    /// <summary>
    /// 应答
    /// </summary>
    public class ResultModel
    {
        public ReplyCode ReplyCode { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// 快捷回复搜索参数
    /// </summary>
    public class FastreplySearch
    {
        public string Key { get; set; }
    }

    /// <summary>
    /// 请求代理: there is no socket to the server here, so a command is answered from what the
    /// program has, as WebSocketManager answers with the polling: a quick-reply search (text
    /// containing the key, ignoring case; all for an empty key) from the reply cache the
    /// common-data sync fills.
    /// </summary>
    public static class SocketProxy
    {
        public static ResultModel Request(SocketCmd cmd, object param)
        {
            if (cmd == SocketCmd.fastreplySearch)
            {
                string key = (param as FastreplySearch)?.Key;
                List<FastreplyItem> list = string.IsNullOrEmpty(key)
                    ? FastReplyCacheManager.GetFastreplyList()
                    : FastReplyCacheManager.GetFastreplyList(o => UpperLower.IsExistIgnoreCase(o.content, key));
                return new ResultModel { ReplyCode = list == null ? ReplyCode.error : ReplyCode.ok, Data = list, Message = list == null ? "快捷回复缓存读取失败" : string.Empty };
            }
            return new ResultModel { ReplyCode = ReplyCode.error, Message = "不支持的命令：" + cmd };
        }

        /// <summary>
        /// 失败回调: the page's callback gets (empty data, code, message).
        /// </summary>
        public static void Failure(this IJavascriptCallback callback, int code, string message)
        {
            callback.ExecuteAsync(string.Empty, code, message);
        }
    }
}
