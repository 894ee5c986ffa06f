using System.ComponentModel;

namespace LandaTix.Code.Enums
{
    /// <summary>
    /// 公共枚举: the reply's code key is the description of CommonEnum.Code.Code (JSSettings.UserConfigServer.cs).
    /// </summary>
    public static class CommonEnum
    {
        public static readonly CodeEnum Code = new CodeEnum();

        public enum CodeKey
        {
            [Description("Code")]
            Code = 0
        }

        public class CodeEnum
        {
            public CodeKey Code { get { return CodeKey.Code; } }

            /// <summary>
            /// 枚举值的描述 (its name when it has none)
            /// </summary>
            public object Get_EnumDescription(int value)
            {
                string name = ((CodeKey)value).ToString();
                var field = typeof(CodeKey).GetField(name);
                var attrs = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                return attrs != null && attrs.Length > 0 ? attrs[0].Description : name;
            }
        }
    }
}
