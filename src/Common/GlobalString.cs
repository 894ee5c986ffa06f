namespace LandaTix.Code.Common
{
    /// <summary>
    /// Names of the local settings the automatic translation reads.
    /// </summary>
    public static class GlobalString
    {
        public const string TRANSLATE_CONFIG_KEY_AUTO_TRANSLATE = "AutoTranslate";
        public const string TRANSLATE_CONFIG_KEY_FROM = "TranslateLanguage";
    }
}
