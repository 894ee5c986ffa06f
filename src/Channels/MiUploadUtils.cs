/*
 * Lets the user pick a picture, then posts it with its scene and flags to the server's upload path
 * on a background task. The reply text is the task's result. The dialog opens on the calling
 * thread before the task starts, so UploadFiles must be called from the UI thread. A cancelled
 * dialog gives "".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Forms;

namespace LandaTix.Code.Commons
{
    /// <summary>
    /// 上传的场景与参数
    /// </summary>
    public class JSUploadEntity
    {
        public FSettings parentForm;
        public string scene;
        public string istmp;
        public string isthumb;
    }

    /// <summary>
    /// 上传: the picture the user picks goes to the server's /upload with its scene; the reply's
    /// text is the result.
    /// </summary>
    public static class MiUploadUtils
    {
        public const string SCENE_MEDIA_MED_INFO_PIC = "media_med_info_pic";

        public static Task<string> UploadFiles(JSUploadEntity entity)
        {
            string file = null;
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = Res.Setting.String17 })
            {
                if (dialog.ShowDialog(entity.parentForm) == DialogResult.OK)
                    file = dialog.FileName;
            }
            return Task.Run(() =>
            {
                if (file == null)
                    return string.Empty;
                try
                {
                    // Fields go into the query as they are, with null becoming empty, and isthumb
                    // is sent as thumb. For example, scene media_med_info_pic, istmp "1" and
                    // isthumb "0" give /upload?scene=media_med_info_pic&istmp=1&thumb=0.
                    HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/upload?scene=" + entity.scene + "&istmp=" + entity.istmp + "&thumb=" + entity.isthumb, new List<FormItem> { new FormItem { Key = "file", Value = file, IsFile = true } });
                    // The reply text is returned whatever the status code.
                    return result.Html;
                }
                catch (Exception ex)
                {
                    LogHelper.Log("MiUploadUtils.UploadFiles", ex.ToString());
                    return string.Empty;
                }
            });
        }
    }
}
