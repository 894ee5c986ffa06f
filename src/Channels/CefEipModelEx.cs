using LandaTix.Code.Common;

namespace MiChatClient.CefEip.ModelEx
{
    /// <summary>
    /// 快捷回复分组
    /// </summary>
    public class SQReplyGroupEx
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// 企业认证: shows the shared agreement.
    /// </summary>
    public static class EnterpriseProcesser
    {
        public static void ViewAgreements()
        {
            CheckData.OpenBrowser(Mi.BWL.ImageWL.EnterpriseSharedAgreementUrl());
        }
    }
}
