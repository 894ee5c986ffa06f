using System;

namespace LandaTix.Code.Common
{
    public static class UtilsHelper
    {
        /// <summary>
        /// The message of the exception and of each inner exception, outermost first.
        /// </summary>
        public static string GetFullExceptionMessage(Exception ex)
        {
            string message = string.Empty;
            for (Exception e = ex; e != null; e = e.InnerException)
                message += (message.Length > 0 ? " --> " : string.Empty) + e.Message;
            return message;
        }
    }
}
