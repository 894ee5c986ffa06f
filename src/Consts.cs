/*
 * Provides string keys for locally stored client settings, a shared JSON date converter, and
 * helpers that translate between emoji text codes and HTML image tags. Both text-to-image methods
 * first call LoadFaceMap, which fills the static DYFaceMap dictionary once from the localized
 * "FaceMap" JSON resource; FaceConvertText loads it only when an image tag is found. The regex
 * pattern, the image style and the emoji id group name are also read through Consts.Lang, so their
 * behaviour depends on those resources. ParamsToJObject is a separate helper that turns a list of
 * name/value pairs into a JSON object.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LandaTix.Code
{
  public partial class Consts
  {
    /// <summary>
    /// Each constant is the key under which one local setting is stored and read; the value, not
    /// the constant name, is the actual key.
    /// </summary>
    public const string LocalSetting_ChatListTimeout = "ChatListTimeout";
    public const string LocalSetting_ChatListAutoClear = "ChatListAutoClear";
    public const string LocalSetting_LoadRecentList = "LoadRecentList";
    public const string LocalSetting_FriendlyObjects = "FriendlyObjects";
    public const string LocalSetting_RoboAssisted = "RoboAssisted";
    public const string LocalSetting_AnnotateMode = "AnnotateMode";
    public const string LocalSetting_PromptMode = "PromptMode";
    public const string LocalSetting_AutoRun = "AutoRun";
    public const string LocalSetting_AutoLogin = "AutoLogin";
    public const string LocalSetting_MainTopMost = "MainTopMost";
    public const string LocalSetting_Language = "Language";
    public const string LocalSetting_FastReplyQuoteWay = "FastReplyQuoteWay";
    public const string LocalSetting_FastReplyInitState = "FastReplyInitState";
    public const string LocalSetting_FastReplyDbClickSend = "FastReplyDbClickSend";
    public const string LocalSetting_ShowMainShortCut = "ShowMainShortCut";
    public const string LocalSetting_ScreenShortCut = "ScreenShortCut";
    public const string LocalSetting_AutoUpdate = "AutoUpdate";
    public const string LocalSetting_DisplayInputState = "DisplayInputState";
    public const string LocalSetting_SendShortCut = "SendShortCut";
    public const string LocalSetting_CloseDotExit = "CloseDotExit";
    public const string LocalSetting_UnreadMsgTip = "UnreadMsgTip";

    /// <summary>
    /// Keys for the sound files that go with the four alert kinds that follow: new chat, new
    /// message, new visitor and new wait.
    /// </summary>
    public const string LocalSetting_NewChatSoundFile = "NewChatSoundFile";
    public const string LocalSetting_NewMsgSoundFile = "NewMsgSoundFile";
    public const string LocalSetting_NewVisitorSoundFile = "NewVisitorSoundFile";
    public const string LocalSetting_NewWaitSoundFile = "NewWaitSoundFile";

    /// <summary>
    /// Each alert kind has four keys (Remind, Tip, Sound, Pop), and the same four suffixes repeat
    /// for messages, visitors and waits.
    /// </summary>
    public const string LocalSetting_NewChatRemind = "NewChatRemind";
    public const string LocalSetting_NewChatTip = "NewChatTip";
    public const string LocalSetting_NewChatSound = "NewChatSound";
    public const string LocalSetting_NewChatPop = "NewChatPop";

    public const string LocalSetting_NewMsgRemind = "NewMsgRemind";
    public const string LocalSetting_NewMsgTip = "NewMsgTip";
    public const string LocalSetting_NewMsgSound = "NewMsgSound";
    public const string LocalSetting_NewMsgPop = "NewMsgPop";

    public const string LocalSetting_NewVisitorRemind = "NewVisitorRemind";
    public const string LocalSetting_NewVisitorTip = "NewVisitorTip";
    public const string LocalSetting_NewVisitorSound = "NewVisitorSound";
    public const string LocalSetting_NewVisitorPop = "NewVisitorPop";
    public const string LocalSetting_NewWaitRemind = "NewWaitRemind";
    public const string LocalSetting_NewWaitTip = "NewWaitTip";
    public const string LocalSetting_NewWaitSound = "NewWaitSound";
    public const string LocalSetting_NewWaitPop = "NewWaitPop";

    /// <summary>
    /// Keys for the timed reminder on waits, including its timeout value.
    /// </summary>
    public const string LocalSetting_WaitTimed = "WaitTimed";
    public const string LocalSetting_WaitTimedRemind = "WaitTimedRemind";
    public const string LocalSetting_WaitTimedRemindTimeout = "WaitTimedRemindTimeout";

    /// <summary>
    /// Keys for the default translation language and for the separate V and O message and language
    /// translation settings.
    /// </summary>
    public const string LocalSetting_DefaultTranslateLng = "DefaultTranslateLng";
    public const string LocalSetting_TranslateVMsg = "TranslateVMsg";
    public const string LocalSetting_TranslateVLng = "TranslateVLng";
    public const string LocalSetting_TranslateOMsg = "TranslateOMsg";
    public const string LocalSetting_TranslateOLng = "TranslateOLng";

    public const string LocalSetting_ChatListOrder = "ChatListOrder";
    public const string LocalSetting_UseProxy = "UseProxy";
    public const string LocalSetting_ProxyAddress = "ProxyAddress";
    public const string LocalSetting_ProxyPort = "ProxyPort";
    public const string LocalSetting_ProxyUsername = "ProxyUsername";
    public const string LocalSetting_ProxyPassword = "ProxyPassword";
    public const string LocalSetting_ProxyDomain = "ProxyDomain";

    /// <summary>
    /// These three keys are stored under values that differ from their constant names, for example
    /// "CRMFields", so lookups must use the value.
    /// </summary>
    public const string LocalSetting_DefaultCrmShowField = "CRMFields";
    public const string LocalSetting_DefaultHistoryTableHeader = "HistoryTableHeader";
    public const string LocalSetting_DefaultWorkOrderTableHeader = "WorkOrderTableHeader";


    //DY表情
    public static Dictionary<string, string> DYFaceMap;

    /// <summary>
    /// Runs once before any static member of Consts is used, so DateTimeConverter is already
    /// configured when callers reach it.
    /// </summary>
    static Consts()
    {
      DateTimeConverter = new IsoDateTimeConverter();
      // Dates serialized with this converter come out as, for example, "2020-01-31 14:05:09":
      // 24-hour clock, no time zone and no fraction of a second.
      DateTimeConverter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    }


    public static IsoDateTimeConverter DateTimeConverter;

    /// <summary>
    /// 加载表情字典
    /// </summary>
    private static void LoadFaceMap()
    {
      // Failures are only logged, so callers continue with whatever the dictionary holds.
      try
      {
        //DY表情字典
        if (DYFaceMap == null)
        {
          // The dictionary is assigned before the JSON is read, so if parsing throws, DYFaceMap
          // stays empty or partial and the null check keeps it from being rebuilt on later calls.
          DYFaceMap = new Dictionary<string, string>();
          string strfaceMapContent = Consts.Lang("FaceMap");
          // If the resource is not a JSON object, the cast gives null and the map stays empty.
          JObject m = JsonConvert.DeserializeObject(strfaceMapContent) as JObject;
          if (m != null)
          {
            IEnumerable<JProperty> p = m.Properties();
            using (IEnumerator<JProperty> enumerator = p.GetEnumerator())
            {
              while (enumerator.MoveNext())
              {
                JProperty current = enumerator.Current;
                // The ContainsKey guard keeps the first value for a name and stops Add from
                // throwing on a repeat.
                if (!DYFaceMap.ContainsKey(current.Name))
                {
                  // Each property name is an emoji text code, and its value is the image file name
                  // without the extension.
                  DYFaceMap.Add(current.Name, current.Value.ToString());
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        LogHelper.Log("static Consts() 表情字典" + ex.ToString());
      }
    }

    /// <summary>
    /// 文本转换表情
    /// </summary>
    /// <param name="txt"></param>
    /// <returns></returns>
    public static string TextConvertFace(string txt)
    {
      string ret = txt;
      try
      {
        if (!string.IsNullOrEmpty(txt))
        {
          // The map must be loaded before the loop, because the loop looks up every match in
          // DYFaceMap.
          LoadFaceMap();
          string pattern = "(" + Consts.Lang("RegularMatch") + ")";
          // NextMatch keeps scanning the original string held by this Match, so replacements made
          // to txt inside the loop do not shift later matches.
          Match m = (Match)Regex.Match(txt, pattern, RegexOptions.IgnoreCase);
          while (m.Success)
          {
            string tag;
            tag = m.Groups[1].Value.ToString();
            string faceid;
            faceid = string.Empty;
            // Matched codes that are not in the map are left unchanged.
            if (DYFaceMap.ContainsKey(tag))
            {
              faceid = string.Concat(new string[]
              {
                              "<img src=\"",
                              "Resources/DY_Face/",
                              DYFaceMap[tag],
                              ".png\"" + Consts.Lang("ImgStyle") + "/>",
              });
              // Replace swaps every occurrence of the code at once, so a code that appears twice
              // is fully converted on its first match.
              txt = txt.Replace(tag, faceid);
            }
            m = (Match)m.NextMatch();
          }
        }
      }
      catch (Exception ex) { LogHelper.Log("AddImg 文本转换表情 TextConvertFace" + ex.ToString()); }
      // txt is copied after the catch, so if an exception occurs partway, the replacements already
      // made are still returned.
      ret = txt;

      return ret;
    }

    /// <summary>
    /// 网页显示聊天时文本转换表情
    /// </summary>
    /// <param name="txt"></param>
    /// <returns></returns>
    public static string TextConvertWebFace(string txt)
    {
      // Same steps as TextConvertFace, with the same image path and style; it returns txt
      // unchanged when it is null or empty.
      string ret = txt;
      try
      {
        if (!string.IsNullOrEmpty(txt))
        {
          LoadFaceMap();
          string pattern = "(" + Consts.Lang("RegularMatch") + ")";
          Match m = (Match)Regex.Match(txt, pattern, RegexOptions.IgnoreCase);
          while (m.Success)
          {
            string tag = m.Groups[1].Value.ToString();
            string faceid = string.Empty;
            if (DYFaceMap.ContainsKey(tag))
            {
              faceid = string.Concat(new string[]
              {
                              "<img src=\"",
                              "Resources/DY_Face/",
                              DYFaceMap[tag],
                              ".png\"" + Consts.Lang("ImgStyle") + "/>",
              });
              txt = txt.Replace(tag, faceid);
            }
            m = (Match)m.NextMatch();
          }
        }
      }
      catch (Exception ex) { LogHelper.Log("AddImg 文本转换表情 TextConvertFace" + ex.ToString()); }
      ret = txt;
      return ret;
    }

    /// <summary>
    /// 表情转文本
    /// </summary>
    /// <param name="txt"></param>
    /// <returns></returns>
    public static string FaceConvertText(string txt)
    {
      string ret = txt;
      if (string.IsNullOrEmpty(txt))
        return ret;

      // Selects img tags whose src points into a faceImg folder and ends in a numeric name, as
      // candidates to turn back into text.
      string pattern = @"<img[a-z0-9\'\-"" ]*src=""(kefu_Content/Content/img/faceImg/)*(faceImg/)([0-9]+).[(png)]+""[a-z0-9\'=\- #;:""\%\{\}&/_\.]*>";
      Regex reg = new Regex(pattern);
      MatchCollection mc = reg.Matches(txt);
      if (mc.Count > 0)
      {
        // The map is loaded only when at least one candidate tag is present.
        LoadFaceMap();
        for (int i = 0; i < mc.Count; i++)
        {
          string imgTag = mc[i].Value;
          // A second, case-insensitive check on each candidate requires a src that ends in
          // Resources\DY_Face\ with backslashes and a numeric png name; tags that fail are
          // skipped.
          pattern = @"<img[a-z0-9\'\-"" ]*src=""([&/>;:%a-zA-Z0-9\{\}_\-\:\\\.]+)Resources(\\DY_Face\\)([0-9]+).png""/>";
          reg = new Regex(pattern, RegexOptions.IgnoreCase);
          Match m = reg.Match(imgTag);
          if (!m.Success)
            continue;
          // The group is looked up by a name read from the language resource, so which part of the
          // tag becomes the id depends on that resource.
          var imgid = CheckData.Check_Int(m.Groups[Consts.Lang("faceId")].Value);

          if (!DYFaceMap.ContainsValue(imgid.ToString()))
            continue;

          // The reverse lookup searches by value; if several codes share an image id, the first
          // one found in the dictionary is used.
          string key = DYFaceMap.Where(s => s.Value == imgid.ToString()).First().Key;
          // Every identical copy of this tag is replaced with its text code in one call.
          txt = txt.Replace(imgTag, key);
        }
      }
      ret = txt;

      return ret;
    }

    /// <summary>
    /// Builds a flat JSON object in which each item's paramname becomes a property holding its
    /// paramvalue.
    /// </summary>
    public static JObject ParamsToJObject(List<ParamItem> parms)
    {
      JObject obj = new JObject();
      // A null or empty list returns an empty object rather than null.
      if (parms == null || parms.Count == 0)
        return obj;
      foreach (ParamItem item in parms)
      {
        // The indexer overwrites existing properties, so if a name repeats, the last item's value
        // is kept.
        obj[item.paramname] = item.paramvalue;
      }
      return obj;
    }
  }
}
