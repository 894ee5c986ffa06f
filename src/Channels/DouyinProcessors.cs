/*
 * Gives the Douyin pages one object for each area: fans, image media, mass sends, keyword replies
 * and tags. Each method posts the page's JSON text to a fixed /api/douyin path through
 * ChannelApi.Post and returns that reply text as its result. Nothing is parsed or checked here.
 * The path in each literal, not the method's name, picks the endpoint. Each class is used through
 * its static Instance.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Forms;

namespace LandaTix.Code.WSProcessors
{
    /// <summary>
    /// 抖音粉丝: each call posts the page's JSON to /api/douyin/&lt;name&gt; and gives back the reply.
    /// </summary>
    public class jsFans
    {
        /// <summary>
        /// One shared object serves every page, since these classes keep no state.
        /// </summary>
        public static readonly jsFans Instance = new jsFans();

        /// <summary>
        /// The call waits for ChannelApi.Post and hands back its string unchanged, so the page sees
        /// exactly what that method returns.
        /// </summary>
        public string dyAddSyncFansTask(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyAddSyncFansTask", param);
        }

        public string dyFastInviteChat(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyFastInviteChat", param);
        }

        /// <summary>
        /// param goes to ChannelApi.Post exactly as given, so the page must build the JSON the
        /// server expects.
        /// </summary>
        public string dyGetFanDetail(string param)
        {
            return ChannelApi.Post("/api/douyin/dyGetFanDetail", param);
        }

        public string dyGetFansPaging(string param)
        {
            return ChannelApi.Post("/api/douyin/dyGetFansPaging", param);
        }

        public string dyUpdateFanRemark(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyUpdateFanRemark", param);
        }

        public string dyUpdateFaninfo(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyUpdateFaninfo", param);
        }
    }

    /// <summary>
    /// 抖音图文素材: each call posts the page's JSON to /api/douyin/&lt;name&gt; and gives back the reply.
    /// </summary>
    public class jsImgMedia
    {
        public static readonly jsImgMedia Instance = new jsImgMedia();

        public string dyAddImgMedia(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyAddImgMedia", param);
        }

        public string dyAddOrUpdateMediaGroup(string param)
        {
            return ChannelApi.Post("/api/douyin/dyAddOrUpdateMediaGroup", param);
        }

        public string dyBatchUpdateMedia(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyBatchUpdateMedia", param);
        }

        public string dyDelMedia(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyDelMedia", param);
        }

        public string dyDelMediaGroup(string param)
        {
            return ChannelApi.Post("/api/douyin/dyDelMediaGroup", param);
        }

        public string dyGetImgMediaPaging(IJavascriptCallback jscb, string param)
        {
            return ChannelApi.Post("/api/douyin/dyGetImgMediaPaging", param);
        }

        /// <summary>
        /// The path copies the method name letter for letter, including the lower-case "ready".
        /// Keep the two in step by hand when renaming.
        /// </summary>
        public string dyImgMediaready(IJavascriptCallback jscb, string param)
        {
            return ChannelApi.Post("/api/douyin/dyImgMediaready", param);
        }

        public string dyUpdateImgMedia(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyUpdateImgMedia", param);
        }
    }

    /// <summary>
    /// 抖音群发: each call posts the page's JSON to /api/douyin/&lt;name&gt; and gives back the reply.
    /// </summary>
    public class jsMass
    {
        public static readonly jsMass Instance = new jsMass();

        public string dyDelMass(string param)
        {
            return ChannelApi.Post("/api/douyin/dyDelMass", param);
        }

        public string dyGetMass(string param)
        {
            return ChannelApi.Post("/api/douyin/dyGetMass", param);
        }

        public string dyLoadMassDetail(string param)
        {
            return ChannelApi.Post("/api/douyin/dyLoadMassDetail", param);
        }

        public string dyMassReady(string param)
        {
            return ChannelApi.Post("/api/douyin/dyMassReady", param);
        }
    }

    /// <summary>
    /// 抖音关键词自动回复: each call posts the page's JSON to /api/douyin/&lt;name&gt; and gives back the reply.
    /// </summary>
    public class jsSettings
    {
        public static readonly jsSettings Instance = new jsSettings();

        /// <summary>
        /// Adding, updating and deleting a keyword each post to their own path, so each call
        /// carries one kind of change.
        /// </summary>
        public string dyAddKW(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyAddKW", param);
        }

        public string dyDelKW(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyDelKW", param);
        }

        public string dyGetParameters(IJavascriptCallback jscb, string param)
        {
            return ChannelApi.Post("/api/douyin/dyGetParameters", param);
        }

        public string dyLoadKeywordsReply(IJavascriptCallback jscb, string param)
        {
            return ChannelApi.Post("/api/douyin/dyLoadKeywordsReply", param);
        }

        public string dyUpdateKW(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dyUpdateKW", param);
        }
    }

    /// <summary>
    /// 抖音粉丝标签: each call posts the page's JSON to /api/douyin/&lt;name&gt; and gives back the reply.
    /// </summary>
    public class jsTags
    {
        public static readonly jsTags Instance = new jsTags();

        /// <summary>
        /// The path keeps the lower-case "del" of dydelTags. Renaming the method leaves the
        /// endpoint as it is.
        /// </summary>
        public string dydelTags(FSettings form, string param)
        {
            return ChannelApi.Post("/api/douyin/dydelTags", param);
        }
    }
}
