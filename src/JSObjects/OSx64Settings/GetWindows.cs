/*
 * Static helpers that report facts about the local machine: the OS version string, the window
 * title of a running media player, and an MD5 hash of the running executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.OSx64Settings
{
    /// <summary>
    /// 操作系统信息
    /// </summary>
    public static class GetWindows
    {
        // 常见播放器的进程名
        private static readonly string[] Players = { "wmplayer", "vlc", "foobar2000", "cloudmusic", "QQMusic", "KuGou", "Spotify", "totem", "rhythmbox" };

        /// <summary>
        /// 系统版本: "主.次.构建 平台", 如 "6.1.7601 Win32NT"
        /// </summary>
        public static string GetOs()
        {
            return Environment.OSVersion.Version.ToString() + " " + Environment.OSVersion.Platform;
        }

        /// <summary>
        /// 正在播放: 播放器主窗口的标题, 没有时为空
        /// </summary>
        public static string NowPlaying()
        {
            try
            {
                // The using block disposes every enumerated process, including those skipped. The
                // first match in enumeration order wins, so with two players running the result
                // depends on that order.
                foreach (Process p in Process.GetProcesses())
                {
                    using (p)
                    {
                        // Process names are compared case-insensitively and without the .exe
                        // suffix; a player whose main window title is empty is skipped, not
                        // returned.
                        if (Players.Any(x => string.Equals(x, p.ProcessName, StringComparison.OrdinalIgnoreCase)) && !string.IsNullOrEmpty(p.MainWindowTitle))
                            return p.MainWindowTitle;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message only, and the method falls back to an
                // empty string.
                LandaTix.Code.Common.LogHelper.Log("GetWindows.NowPlaying:" + ex.Message);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// 本机信息
    /// </summary>
    public static class GatherMachineInfo
    {
        /// <summary>
        /// 程序文件的 MD5 (小写十六进制), 用来向服务器查询新版本
        /// </summary>
        public static string GetMD5HashFromFile()
        {
            // Streams the file at Application.ExecutablePath through MD5, and each of the 16 hash
            // bytes becomes two lowercase hex digits, giving 32 characters. A file that cannot be
            // opened throws to the caller.
            using (var md5 = MD5.Create())
            using (var fs = File.OpenRead(Application.ExecutablePath))
                return string.Concat(md5.ComputeHash(fs).Select(b => b.ToString("x2")));
        }
    }
}
