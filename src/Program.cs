using System;
using System.Reflection;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Forms;

namespace LandaTix
{
    static class Program
    {
        /// <summary>
        /// Set when the main window closes for good.
        /// </summary>
        public static bool EXIT_APP = false;

        /// <summary>
        /// 程序的窗口: the ones other windows reach (the settings window).
        /// </summary>
        internal static readonly ProgramForms instance = new ProgramForms();

        /// <summary>
        /// 主窗口 (the open FMain)
        /// </summary>
        internal static Form main
        {
            get { return System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<FMain>(Application.OpenForms)); }
        }

        internal class ProgramForms
        {
            public Form settingForm;
        }

        /// <summary>
        /// 应用程序的主入口点: the browser is initialised first, then FMain shows the login window
        /// and runs only when the login succeeded; a switch of accounts shows it again.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            CefSettings settings = new CefSettings();
            CefUtil.RegisterAssemblyResources(Assembly.GetExecutingAssembly(), settings);
            CefUtil.Init(settings, null);

            FMain main = new FMain();
            while (!main.SysShutDown)
            {
                Application.Run(main);
                main = NextMain(main);
            }

            Cef.Shutdown();
        }

        /// <summary>
        /// 主窗口关闭后: the old session ends at the server; when the window asked to switch
        /// accounts (Logout(true) sets switchlogin on a thread-pool thread, so it is waited for a
        /// moment) the login window comes back in a new FMain, else the closed window is returned.
        /// </summary>
        internal static FMain NextMain(FMain closed)
        {
            HttpModule.HttpPost_WithAuth(Config.ServerURL + "/user/logout", null);
            return System.Threading.SpinWait.SpinUntil(() => closed.switchlogin, 1000) ? new FMain() : closed;
        }
    }
}
