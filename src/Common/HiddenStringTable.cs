namespace btFy13pd5uf4WC4h18
{
    /// <summary>
    /// 隐藏的字符串表 (JSSettings.AccountList.cs looks its paths and keys up by number here): not decoded,
    /// every number reads as empty.
    /// </summary>
    public static class kgbOBx7BanbFa22Hp9
    {
        public static string ol99ukmDA(int id)
        {
            return string.Empty;
        }
    }
}
