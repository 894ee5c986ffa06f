/*
 * String constants for the feedback and latest-version endpoint paths and the field names sent
 * with them or read from their replies.
 */
namespace LandaTix.Code.HttpClient
{
    /// <summary>
    /// 接口地址与参数、回复的键
    /// </summary>
    public static class StringKey
    {
        public const string URL_Feedback = "/api/feedback/add";
        public const string URL_GetLastedInfo = "/api/version/getLastedInfo";
        public const string FeedbackContent = "feedbackContent";
        public const string FeedbackContact = "feedbackContact";
        public const string ErrorCode = "errorCode";
        public const string ErrorMessage = "errorMessage";
    }
}
