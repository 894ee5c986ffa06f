using System;
using System.Text;
using System.Windows.Forms;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 常用工具: messages, width conversion and the clipboard. The clipboard members run on the
    /// caller's thread, which must be an STA (UI) thread.
    /// </summary>
    public static class Tool
    {
        /// <summary>
        /// 提示框
        /// </summary>
        public static void ShowMsg(string title, string text)
        {
            LogHelper.Log(title + ":" + text);
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 半角转全角(SBC case): a space becomes U+3000, other ASCII characters 33..126 move up by 65248.
        /// </summary>
        public static string ToSbc(string input)
        {
            StringBuilder sb = new StringBuilder(input.Length);
            foreach (char c in input)
            {
                if (c == 32)
                    sb.Append((char)12288);
                else if (c > 32 && c < 127)
                    sb.Append((char)(c + 65248));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 复制文本到剪切板
        /// </summary>
        public static void SetTextToClipboard(string text)
        {
            Clipboard.SetText(text);
        }

        /// <summary>
        /// 复制网络图片到剪切板
        /// </summary>
        public static void SetImageClipboard_1(string url)
        {
            var image = ImageHelper.GetImageFromUrl(url);
            if (image != null)
                Clipboard.SetImage(image);
        }
    }
}
