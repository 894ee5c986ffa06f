using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Windows API calls. Where user32.dll does not exist (Mono on Linux), each call falls back to
    /// the program's own open forms.
    /// </summary>
    public class WinAPI
    {
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindowNative(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindowNative(int hWnd);

        [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        private static extern IntPtr GetActiveWindowNative();

        /// <summary>
        /// The handle of the window with that title, or 0 when there is none.
        /// </summary>
        public static int FindWindow(string lpClassName, string lpWindowName)
        {
            try
            {
                return FindWindowNative(lpClassName, lpWindowName);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Text == lpWindowName && f.IsHandleCreated)
                        return f.Handle.ToInt32();
                }
                return 0;
            }
        }

        public static bool SetForegroundWindow(int hWnd)
        {
            try
            {
                return SetForegroundWindowNative(hWnd);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                Form f = Control.FromHandle(new IntPtr(hWnd)) as Form;
                if (f == null)
                    return false;
                f.Activate();
                return true;
            }
        }

        public static IntPtr GetActiveWindow()
        {
            try
            {
                return GetActiveWindowNative();
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return Form.ActiveForm == null ? IntPtr.Zero : Form.ActiveForm.Handle;
            }
        }
    }

    /// <summary>
    /// WM_COPYDATA 消息数据: the text another program sends this window.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
}
