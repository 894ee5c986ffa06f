/*
 * Serves the export-history page in two ways: list and delete run a page function named in the
 * call, through the main form given at construction, while export and status hand a callback
 * object to the base Reply helper.
 */
using CefSharp;
using LandaTix.Forms;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// 导出历史记录
    /// </summary>
    public class ExphisDispose : PageDispose
    {
        private readonly FMain form;

        public ExphisDispose(FMain form)
        {
            this.form = form;
        }

        /// <summary>
        /// 导出列表: the page names its function (callback) and gets the list through it.
        /// </summary>
        public void GetList(string callback, string json)
        {
            // The callback name is written into the script as given, with Post's result as its
            // only argument.
            form.ExecuteJavascript(callback + "(" + Post("/history/exportlist", json) + ");");
        }

        public void ExportHistory(string json, IJavascriptCallback callback)
        {
            Reply("/history/export", json, callback);
        }

        public void ExportStatus(string json, IJavascriptCallback callback)
        {
            Reply("/history/exportstatus", json, callback);
        }

        public void DelExpRecord(string callback, string json)
        {
            form.ExecuteJavascript(callback + "(" + Post("/history/exportdelete", json) + ");");
        }
    }
}
