/*
 * Records audio with winmm MCI command strings, using one device alias that every step refers to.
 * Recording starts when the form is shown. Send stops it, saves it to OutPutFile and records the
 * length; cancel stops it without saving. Either way the device is closed and DialogResult is set,
 * which ends the dialog.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace LandaTix.Forms
{
    /// <summary>
    /// 录音窗口: records from the default input (winmm) until 发送, saved to OutPutFile
    /// </summary>
    public class FRecorder : Form
    {
        [DllImport("winmm.dll", CharSet = CharSet.Auto)]
        private static extern int mciSendString(string command, StringBuilder returnValue, int returnLength, IntPtr callback);

        private readonly Stopwatch watch = new Stopwatch();

        public string OutPutFile { get; set; }

        /// <summary>确认按钮的文字</summary>
        public string ConfirmTxt { get { return send.Text; } set { send.Text = value; } }

        private readonly Button send;

        /// <summary>录音时长(秒)</summary>
        public int AudioLength { get; private set; }

        /// <summary>
        /// OutPutFile has to be set before the user presses send, because Stop(true) uses it in the
        /// save command.
        /// </summary>
        public FRecorder()
        {
            Text = "录音";
            Width = 240;
            Height = 110;
            StartPosition = FormStartPosition.CenterParent;
            send = new Button { Text = "发送", Left = 20, Top = 20, Width = 80 };
            Button cancel = new Button { Text = "取消", Left = 120, Top = 20, Width = 80, DialogResult = DialogResult.Cancel };
            send.Click += (s, e) => Stop(true);
            cancel.Click += (s, e) => Stop(false);
            Controls.Add(send);
            Controls.Add(cancel);
            Shown += (s, e) =>
            {
                try
                {
                    // The device must be opened under the alias before record, stop, save or close
                    // can refer to it.
                    mciSendString("open new type waveaudio alias rec", null, 0, IntPtr.Zero);
                    mciSendString("record rec", null, 0, IntPtr.Zero);
                    watch.Start();
                }
                catch (Exception ex)
                {
                    LandaTix.Code.Common.LogHelper.Log("录音失败:" + ex.ToString());
                    // Setting DialogResult while shown as a dialog closes the form, so a failed
                    // start ends with Cancel.
                    DialogResult = DialogResult.Cancel;
                }
            };
        }

        private void Stop(bool save)
        {
            watch.Stop();
            // Stopping before saving ensures the saved file ends where the user pressed the
            // button.
            mciSendString("stop rec", null, 0, IntPtr.Zero);
            if (save)
            {
                // The path is quoted so paths with spaces reach MCI as one argument.
                mciSendString("save rec \"" + OutPutFile + "\"", null, 0, IntPtr.Zero);
                // The length is rounded up to whole seconds: 2.3 s gives 3.
                AudioLength = (int)Math.Ceiling(watch.Elapsed.TotalSeconds);
            }
            // Close runs on both paths, so the alias is released for the next recording.
            mciSendString("close rec", null, 0, IntPtr.Zero);
            DialogResult = save ? DialogResult.OK : DialogResult.Cancel;
        }
    }
}
