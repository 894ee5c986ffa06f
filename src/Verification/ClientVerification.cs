using LandaTix.Code.Common;

namespace LandaTix.Code.Verification
{
    /// <summary>
    /// 机器码: this computer's code, made from its network address.
    /// </summary>
    public static class ClientVerification
    {
        public static string CheckMachine()
        {
            return Encryption.GetMD5(Config.Mac).ToUpper();
        }
    }
}
