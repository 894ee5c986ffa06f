/*
 * Appends timestamped entries to per-day log files under Config.CacheDir's Logs folder and prunes
 * that folder. Every overload ends in Log(message, filename, debug), which takes a process-wide
 * lock, opens the file for each entry and closes it again. ClearBigLogFile keeps only today's
 * file, and only while it is 5 MB or smaller. Both methods swallow every exception, so logging
 * never throws to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;


namespace  LandaTix.Code.Common
{
    /// <summary>
    /// 记录日志到文件
    /// </summary>
    public class LogHelper
    {
        #region 字段 和 构造
        private static object lockobj;
        private static List<string> CacheErrors;
        private static DateTime LastEditTime;

        public LogHelper()
        {
        }

        /// <summary>
        /// Runs before any static member is used, so the lock object exists before the first Log
        /// call.
        /// </summary>
        static LogHelper()
        {
            lockobj = new object();

            CacheErrors = new List<string>();

            LastEditTime = DateTime.Now;
        }
        #endregion
        /// <summary>
        /// 清除昨日日志文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearBigLogFile()
        {
            try
            {
                // 删除非今日的日志文件；今日日志文件超过5M时也删除

                string LogDir = Config.CacheDir + "/Logs";

                if (!Directory.Exists(LogDir))
                    return;

                // Matched with EndsWith against the full path, so any file whose name ends in
                // another day's Chat_yyyyMMdd.log, or any other .log file, is deleted.
                string today = "\\Chat_" + DateTime.Now.ToString("yyyyMMdd") + ".log";

                string[] files = Directory.GetFiles(LogDir, "*.log");

                for (int I = 0; I < files.Length; I++)
                {
                    string filename = files[I];
                    FileInfo fi = new FileInfo(filename);

                    if (!filename.EndsWith(today))
                    {
                        fi.Delete();
                    }
                    else if (fi.Length > 5 * 1024 * 1024)
                    {
                        fi.Delete();
                    }
                }
            }
            catch
            {
                // 日志记录日志的方法不能报异常！
            }
        }

        /// <summary>
        /// 3个参数的重载
        /// 将日志写入硬盘
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="filename"></param>
        /// <param name="debug"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Log(string logMessage, string filename, bool debug)
        {
            #region 写日志内容到硬盘
            try
            {

                // Callers in one process write one at a time, so two entries never interleave in
                // the same file.
                lock (lockobj) // 防止 写日志冲突
                {
                    StreamWriter sw = null;

                    string dir = Config.CacheDir + "/Logs";

                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    // The filename is concatenated directly, so it must start with a separator, as
                    // the "\\Chat_..." names built below do.
                    dir = dir + filename;

                    if (File.Exists(dir))
                        sw = File.AppendText(dir);
                    else
                        sw = File.CreateText(dir);

                    // Each entry is a blank line, a time-and-date line, a blank line (stack1 stays
                    // empty), the message after "[1]", and a dashed separator.
                    sw.Write("\r\n");

                    string stack1 = string.Empty;

                    sw.WriteLine("Log Time ：{0} {1}\r\n{2}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString(), stack1);

                    sw.WriteLine("[1] {0}", logMessage);

                    sw.WriteLine("-----------------------------------------");

                    sw.Flush();

                    sw.Close();
                }

            }
            catch
            {
                // 日志记录日志的方法不能报异常！
            }

            #endregion
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// 同 Log(s)
        /// </summary>
        public static void WriteLog(string s)
        {
            Log(s);
        }

        public static void Log(string s)
        {
            // Routes the message to today's file, the same name ClearBigLogFile keeps.
            Log(s, "\\Chat_" + DateTime.Now.ToString("yyyyMMdd") + ".log", false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Log(string title, string text)
        {
            // Joins the two parts, so ("Net", "timeout") is logged as "Net:timeout".
            Log(title + ":" + text);
        }
        /// <summary>
        /// 开头加上点 (已有时不加)
        /// </summary>
        public static string AddBeginDot(string s)
        {
            // "ab" becomes ".ab" and ".ab" stays as is; null becomes "." because concatenating
            // null adds nothing.
            return s != null && s.StartsWith(".") ? s : "." + s;
        }
        public static void SaveLog(string title, string level, string text)
        {
            // Logs "title level:text".
            Log(title + " " + level, text);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Log(string s, bool debug)
        {
            Log(s, "\\Chat_" + DateTime.Now.ToString("yyyyMMdd") + ".log", debug);
        }
    }
}
