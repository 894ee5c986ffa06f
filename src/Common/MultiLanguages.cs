namespace LandaTix.Code.Common
{
    /// <summary>
    /// 多语言: a text of the language resources by its name (JSMain.WorkOrderNames.cs), as Consts.Lang.
    /// </summary>
    public static class MultiLanguages
    {
        public static string getLanguage(string name)
        {
            return Consts.Lang(name);
        }
    }
}
