using System;

namespace LandaTix.Code.Common.Att
{
    /// <summary>
    /// 方法说明: what a bridge method does, in words.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
