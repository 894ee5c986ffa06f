/*
 * Builds a page function call in which every argument is quoted and escaped as a JSON string.
 */
using System.Linq;
using Newtonsoft.Json;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 拼页面脚本: function("arg1","arg2",…), each argument a JS string
    /// </summary>
    public class FormateJSStringHelper
    {
        public static readonly FormateJSStringHelper Instance = new FormateJSStringHelper();

        public string ExecuteJavaScript(string function, params string[] args)
        {
            // ExecuteJavaScript("f", "a", "b'c") gives f("a","b'c"); and with no arguments it
            // gives f();
            return function + "(" + string.Join(",", args.Select(a => JsonConvert.ToString(a))) + ");";
        }
    }
}
