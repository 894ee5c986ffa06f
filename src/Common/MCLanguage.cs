using System.Reflection;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 界面语言 (JSMain.InitConfig.cs): the current language and the texts of the Lang resources by name;
    /// a text's {name} parts are filled from the properties of args.
    /// </summary>
    public static class MCLanguage
    {
        public static string GetCurrentLanguage()
        {
            return Properties.Settings.Default.Language;
        }

        public static string GetTranslation(string key, object args = null)
        {
            string text = Res.Lang.ResourceManager.GetString(key) ?? key;
            if (args != null)
            {
                foreach (PropertyInfo p in args.GetType().GetProperties())
                    text = text.Replace("{" + p.Name + "}", System.Convert.ToString(p.GetValue(args, null)));
            }
            return text;
        }
    }
}
