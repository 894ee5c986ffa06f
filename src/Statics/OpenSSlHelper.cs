using LandaTix.Code;

namespace MiChat.Win.HelperCls
{
    /// <summary>
    /// 解密: the official account's openid in an applyOpen("/open…_o_=…") route, written by
    /// AESHelper.AESEncrypt; text that is not gives "".
    /// </summary>
    public static class OpenSSlHelper
    {
        public static string Oassl(string text)
        {
            return AESHelper.AESDecrypt(text);
        }
    }
}
