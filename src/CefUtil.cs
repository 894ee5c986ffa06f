using CefSharp;
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Runtime.CompilerServices;
using LandaTix.Code.Common;

namespace LandaTix.Code
{
    public static class CefUtil
    {
        /// <summary>
        /// 初始化接口
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="browserProcessHandler"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(AbstractCefSettings settings, IBrowserProcessHandler browserProcessHandler)
        {
            //设置用户代理
            settings.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/536.11 (KHTML, like Gecko) Chrome/20.0.1132.57 Safari/536.11";
            settings.AcceptLanguageList = "zh-CN,zh;q=0.9,en;q=0.8";
            settings.CachePath = @"CefCache";

#if DEBUG
            //暴露调试端口
            settings.RemoteDebuggingPort = 8088;
#endif
            //可解决页面上某些控件在关闭Window时，children.Clear()会出现NullReferenceException的问题
            CefSharpSettings.FocusedNodeChangedEnabled = true;
            //解决renderer进程和browser进程间单向通讯，用于在主进程中需要调用渲染进程中的方法
            //http://chromedevtools.github.io/devtools-protocol/
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            //父进程退出会导致CefSharp子进程退出
            CefSharpSettings.SubprocessExitIfParentProcessClosed = true;
            //http://magpcss.org/ceforum/apidocs3/projects/(default)/%7BERR_TUNNEL_CONNECTION_FAILED%7D.html
            //被公司代理拦截,启用如下配置解决
            //Chromium.Net.NetworkException (-111): Cannot connect to the requested site As the connection was refused by the peer
            settings.CefCommandLineArgs.Add("ignore-certificate-errors", "1");
            settings.CefCommandLineArgs.Add("command-line-switch", "1");
            settings.CefCommandLineArgs["remote-debugging-port"] = "0";
            settings.UncaughtExceptionStackSize = 10;
            //解决用户首次未按向导走提示return HRESULT E_ACCESSDENIED. 拒绝访问。 (0x80070005 (E_ACCESSDENIED))异常问题
            //可能是什么组策略导致 https://github.com/cefsharp/CefSharp/issues/523
            //下面似乎能解决 https://github.com/cefsharp/CefSharp/issues/1085

            string dir = null;

            if (Environment.Is64BitProcess)
            {
                dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64");
            }
            else
            {
                dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x86");
            }
            settings.BrowserSubprocessPath = dir + @"\CefSharp.BrowserSubprocess.exe";

            bool Ret = Cef.Initialize(settings, false, browserProcessHandler);
            if (Ret == false)
            {
                throw new Exception("Cef初始化失败");
            }
        }
        /// <summary>
        /// 注册Assembly资源路由
        /// </summary>
        /// <param name="assembly">资源所属的Assembly</param>
        /// <param name="settings">Cef设置项</param>
        /// <param name="domain">域名(原始域名：<c>embedded.resource.local</c>)</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterAssemblyResources(Assembly assembly, AbstractCefSettings settings, string domain = "embedded.resource.local") => settings.RegisterScheme(new CefCustomScheme { SchemeName = "res", SchemeHandlerFactory = new AssemblySchemeHandlerFactory(assembly), DomainName = domain, IsSecure = true });

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string HandleCultureName(object name)
        {
            string culture = Thread.CurrentThread.CurrentCulture.Name;

            FileInfo info = new FileInfo((string)name);
            return $"{Path.GetFileNameWithoutExtension(info.Name)}.{culture}{info.Extension}";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static WebResource GetAssemblyResources(string url, Assembly assembly)
        {
            try
            {
                var mainAssembly = assembly;
                var uri = new Uri(url);
                var resourcePath = uri.AbsolutePath;
                if (resourcePath.StartsWith("/") && resourcePath.Length > 1)
                    resourcePath = resourcePath.Substring(1);

                var firstDirectory = resourcePath.LastIndexOf('/');
                if (firstDirectory > -1)
                {
                    var x = resourcePath.Substring(0, firstDirectory);
                    x = x.Replace("-", "_");
                    resourcePath = $"{x}{resourcePath.Substring(firstDirectory)}";
                }
                var resourceName = $"{mainAssembly.GetName().Name}._.{resourcePath.Replace('/', '.')}";

                var satelliteAssembly = (Assembly)null;
                var assemblies = mainAssembly.GetManifestResourceNames().Select(x => new { TargetAssembly = mainAssembly, Name = x, IsSatellite = false });
                if (satelliteAssembly != null)
                    assemblies = assemblies.Union(satelliteAssembly.GetManifestResourceNames().Select(x => new { TargetAssembly = satelliteAssembly, Name = HandleCultureName(x), IsSatellite = true }));

                var name = assemblies.SingleOrDefault(p => p.Name.Equals(resourceName, StringComparison.CurrentCultureIgnoreCase));
                var check = resourceName;

                if (name != null && name.IsSatellite)
                {
                    var info = new FileInfo(check);
                    check = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(info.Name)) + info.Extension;
                }
                if (name != null && name.TargetAssembly.GetManifestResourceStream(check) != null)
                {
                    using (var s = new BinaryReader(name.TargetAssembly.GetManifestResourceStream(check)))
                    {
                        var extension = Path.GetExtension(resourcePath);
                        var source = s.ReadBytes((int)s.BaseStream.Length);
                        return new WebResource(source, ResourceHandler.GetMimeType(extension));
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                LogHelper.Log("CustomScheme Load资源" + e.ToString());
                return null;
            }

        }
    }
}
