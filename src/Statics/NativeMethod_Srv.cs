using System;
using LandaTix.Code.Common;

namespace math.Runtime
{
    /// <summary>
    /// 系统调用: the address is logged and opened in the default browser (CheckData.OpenBrowser);
    /// under Mono, which has no default browser to hand it to here, it is only logged.
    /// </summary>
    public static class NativeMethod_Srv
    {
        public static void OpenURLDefault(string url)
        {
            LogHelper.Log("OpenURLDefault:" + url);
            if (Type.GetType("Mono.Runtime") == null)
            {
                CheckData.OpenBrowser(url);
            }
        }
    }
}
