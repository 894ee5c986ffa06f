/*
 * Builds JavaScript statement strings that call miconn.callfun with a page function name and one
 * argument; running them is left to the caller. Most methods pass ready-made JSON text through
 * unchanged and a few serialize their own arguments, but either way the argument is inserted into
 * the statement as raw script text.
 */
using Newtonsoft.Json;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 页面脚本: builds the calls of the main page's functions (miconn.callfun, as JsCommand).
    /// </summary>
    public static class MessageJsHelper
    {
        /// <summary>
        /// Example: Call("setPageLoading", "true") gives miconn.callfun('setPageLoading',true); so
        /// the json text must already be a valid script expression.
        /// </summary>
        private static string Call(string function, string json)
        {
            return "miconn.callfun('" + function + "'," + json + ");";
        }

        public static string CreateInitSystem(string json)
        {
            return Call("initSystem", json);
        }

        public static string CreateMessageBox(string json)
        {
            return Call("messageBox", json);
        }

        public static string CreateMessageBox(string content, string button, string callback)
        {
            // The anonymous object serializes to an object with content, button and callback
            // properties, with null values written as null.
            return Call("messageBox", JsonConvert.SerializeObject(new { content, button, callback }));
        }

        public static string CreateBusinessFilesChange(string state)
        {
            // Serializing the string quotes and escapes it, so ok becomes "ok" and the page
            // receives a string literal.
            return Call("businessFilesChange", JsonConvert.SerializeObject(state));
        }

        public static string CreateFastReplyChange(string json)
        {
            return Call("fastReplyChange", json);
        }

        public static string CreateBindFrm(string json)
        {
            return Call("bindFrm", json);
        }

        public static string CreateFastreplySend(string json)
        {
            return Call("fastreplySend", json);
        }

        public static string CreateFunc_uploadFileComplete(string url)
        {
            return Call("uploadFileComplete", JsonConvert.SerializeObject(url));
        }

        public static string CreateUpdateMessageStatus(string json)
        {
            return Call("updateMessageStatus", json);
        }

        public static string CreateUpdateSessionItem(string json)
        {
            return Call("updateSessionItem", json);
        }

        public static string CreateUndoMessage(string json)
        {
            return Call("undoMessage", json);
        }

        public static string CreatePageLoading(bool loading)
        {
            return Call("setPageLoading", loading ? "true" : "false");
        }

        public static string CreateLoadTransferOutObjects(string json)
        {
            // Null or empty input is replaced by null so the call still has an argument.
            return Call("loadTransferOutObjects", string.IsNullOrEmpty(json) ? "null" : json);
        }
    }
}
