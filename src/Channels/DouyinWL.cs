/*
 * Reaches the server's Douyin batch-send, video, comment and card endpoints through
 * ChannelApi.Post, with each method returning the reply text as it is. It also downloads a video
 * to a temporary file so it can be played locally. The enterprise agreement address is built from
 * the server address and is not fetched.
 */
using System;
using System.IO;
using System.Net;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;

namespace Mi.BWL
{
    /// <summary>
    /// 抖音群发 (batch send): saves the batch on the server.
    /// </summary>
    public class BathSendWL
    {
        public string AddOrUpdate(string param)
        {
            return ChannelApi.Post("/api/douyin/dyAddBathSend", param);
        }
    }

    /// <summary>
    /// 抖音视频: the account's videos on the server, and a local copy to play.
    /// </summary>
    public class VideoWL
    {
        public string Gets(string param)
        {
            return ChannelApi.Post("/api/douyin/dyGetVideoList", param);
        }

        public string DeleteRecords(string param)
        {
            return ChannelApi.Post("/api/douyin/dyDelVideo", param);
        }

        /// <summary>
        /// Downloads the video named in json ({"url":...}) to a temporary file and gives its path.
        /// </summary>
        public static string GetTempFile(string json)
        {
            // Any failure is logged and gives "", so the caller checks for an empty path. Failures
            // include bad JSON, a relative address not starting with "/", and a failed download.
            try
            {
                string url = CheckData.Check_String(JObject.Parse(json)["url"]);
                if (string.IsNullOrEmpty(url))
                    return string.Empty;
                // A path such as "/media/a.mp4" is joined to Config.ServerURL. Any other relative
                // address fails in new Uri below.
                if (url.StartsWith("/"))
                    url = LandaTix.Code.Config.ServerURL + url;
                // Each call gets a fresh 32-character GUID name, so repeated downloads of one
                // video never overwrite each other. The extension comes from the URL path without
                // its query: ".../clip.mp4?t=1" gives ".mp4", and a path with no extension gives
                // none.
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(new Uri(url).AbsolutePath));
                using (WebClient client = new WebClient())
                    client.DownloadFile(url, file);
                // The file stays in the temp folder, and the caller owns deleting it.
                return file;
            }
            catch (Exception ex)
            {
                LogHelper.Log("VideoWL.GetTempFile", ex.ToString());
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// 抖音评论
    /// </summary>
    public class CommentWL
    {
        public string GetList(string param)
        {
            return ChannelApi.Post("/api/douyin/dyGetCommentList", param);
        }

        public string Reply(string param)
        {
            return ChannelApi.Post("/api/douyin/dyReplyComment", param);
        }

        public string MarkAsReply(string param)
        {
            return ChannelApi.Post("/api/douyin/dyMarkAsReply", param);
        }
    }

    /// <summary>
    /// 抖音卡片
    /// </summary>
    public class CardWL
    {
        public string GetList(string param)
        {
            return ChannelApi.Post("/api/douyin/dyGetCardList", param);
        }

        public string AddOrUpdate(string param)
        {
            return ChannelApi.Post("/api/douyin/dyAddOrUpdateCard", param);
        }

        public string DeleteRecords(string param)
        {
            return ChannelApi.Post("/api/douyin/dyDelCard", param);
        }
    }

    /// <summary>
    /// 企业认证的图片与协议
    /// </summary>
    public static class ImageWL
    {
        public static string EnterpriseSharedAgreementUrl()
        {
            return LandaTix.Code.Config.ServerURL + "/h5/agreement/enterprise";
        }
    }
}
