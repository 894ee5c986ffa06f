/*
 * Shorthands for answering a page callback and for formatting strings. A callback that is null or
 * can no longer execute is dropped without error.
 */
using CefSharp;

namespace Mi.JavaScriptProcesser.Extendsions
{
    /// <summary>
    /// 回调页面的简写: Execute(result), ExecuteRet(code, msg, data), "..{0}".format(args).
    /// </summary>
    public static class JavascriptCallbackExtensions
    {
        public static void Execute(this IJavascriptCallback callback, object result)
        {
            if (callback != null && callback.CanExecute)
                callback.ExecuteAsync(result);
        }

        public static void ExecuteRet(this IJavascriptCallback callback, int code, string msg, object data)
        {
            Execute(callback, new { code = code, msg = msg, data = data });
        }

        public static string format(this string text, params object[] args)
        {
            return string.Format(text, args);
        }
    }
}
