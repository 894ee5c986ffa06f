/*
 * Lets the user replace a chat sound file and reports screenshot results, pushing each outcome to
 * the page script through parentForm.ExecuteJavascript. customSound picks a fixed target file from
 * the sound name, asks the user for a source file, and copies it over that target if it is small
 * enough. completeNotify sends a success or failure message and, only on success, calls
 * HotKeyScreenShot_Reg(false).
 */
using System;
using System.IO;
using System.Web;

using Dapper;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LandaTix.Forms;
using LandaTix.Code.Client;
using LandaTix.Code.Common;

using System.Windows.Forms;
using System.Net.Sockets;
using System.Management;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Core;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 更换聊天背景音乐
        /// </summary>
        public void customSound(string name) {
            // Matches are checked in order, so "custom_notify" maps to notify.mp3, and names
            // matching none of the four also get notify.mp3.
            string path = Config.CustomSoundDir;
            if (name.IndexOf("notify") > -1) {
                path = Path.Combine(path, "notify.mp3");
            }
            else if (name.IndexOf("shake") > -1) {
                path =Path.Combine(path, "shake.wav");
            }
            else if (name.IndexOf("custom") > -1)
            {
                path = Path.Combine(path, "custom.mp3");
            }
            else if (name.IndexOf("subtle") > -1)
            {
                path = Path.Combine(path, "subtle.wav");
            }
            else
            {
                path = Path.Combine(path, "notify.mp3");
            }
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = Res.Public.String35;
            // The dialog is shown through parentForm.Invoke, so it runs on the form's thread, and
            // the result is cast back to DialogResult.
            bool openFlag = ((DialogResult)parentForm.Invoke(new Func<DialogResult>(openFile.ShowDialog)) == DialogResult.OK);
            if (openFlag) {
                string fileName = openFile.FileName;
                FileInfo fileInfo = new FileInfo(fileName);
                // A file exactly Config.Sound_Size_Max bytes long is still accepted.
                bool fileSizeFlag = fileInfo.Length > Config.Sound_Size_Max;
                if (!fileSizeFlag)
                {
                    // The third argument is true, so any file already at the target is
                    // overwritten.
                    File.Copy(fileName,path,true);
                    JObject jsonObj = new JObject();
                    jsonObj["sound"] = (JToken)name;
                    jsonObj["path"] = (JToken)path;
                    // The page receives the requested name and the destination path as a compact
                    // JSON object.
                    parentForm.ExecuteJavascript("customSoundChanged(" + JsonConvert.SerializeObject(jsonObj,Formatting.None) + ")");
                }
                else {
                    parentForm.ExecuteJavascript("alertCustomSoundSizeError(\"" + Res.Public.String36 + "\")");
                }
            }
        }

        /// <summary>
        /// 截图
        /// </summary>
        public void completeNotify(bool success)
        {
            if (success)
            {
                parentForm.ExecuteJavascript("screenShotCompleted(\"" + Res.Public.String34 + "\")");
                // This is skipped on failure.
                parentForm.HotKeyScreenShot_Reg(false);
            }
            else
            {
                parentForm.ExecuteJavascript("screenShotCompleted(\"" + Res.Public.String33 + "\")");
            }
        }
    }
}
