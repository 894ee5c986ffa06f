namespace LandaTix.Code.Tools
{
    /// <summary>
    /// 页面脚本片段: pieces of the scripts the settings pieces run on the page.
    /// </summary>
    public static class Method
    {
        /// <summary>点击页面元素</summary>
        public static string Click(string id)
        {
            return "document.getElementById('" + id + "') && document.getElementById('" + id + "').click();";
        }

        /// <summary>页面函数名</summary>
        public static string JSON(string name)
        {
            return name;
        }

        /// <summary>调用参数</summary>
        public static string OpenParam(string args)
        {
            return "(" + args + ");";
        }

        /// <summary>单引号字符串</summary>
        public static string Quotes(string text)
        {
            return "'" + text + "'";
        }
    }
}
