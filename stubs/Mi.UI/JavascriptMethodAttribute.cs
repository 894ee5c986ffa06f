// Stand-in for the Mi library's JavascriptMethod attribute (not served): it marks a bridge method as
// one the page calls; the CefSharp stand-in binds every public method, so it only has to exist.
using System;

namespace Mi.JavascriptMethodAttribute
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavascriptMethodAttribute : Attribute
    {
    }
}
