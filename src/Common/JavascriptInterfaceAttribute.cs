using System;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 标记页面可调用的方法 (JSMain.GroupFriendViewer.cs): a plain marker, read by nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }
}
