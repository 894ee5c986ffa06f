/*
 * Both methods post the page's JSON request with authentication to a server endpoint on a
 * background task, read the reply's code, and return the reply's data to the page on the UI
 * thread. LikeFind answers through a CefSharp callback object, while GetAllLikes calls a named
 * page function with the data as an escaped string. A non-OK status or a code other than success
 * shows an alert instead, and exceptions raised on the task are only logged.
 */
using Mi.Common;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
  public partial class JSSettings
  {
    public void LikeFind(string param, CefSharp.IJavascriptCallback callback)
    {
      Task.Run(() =>
      {
        try
        {
          JObject jData = null;
          // param is parsed as the request body, so invalid JSON throws and ends in the catch with
          // only a log entry.
          var result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/likeFind", JObject.Parse(param));
          // Starting at error means a non-OK status or an unparsed body falls through to the alert
          // branch.
          EnumErrorCode code = EnumErrorCode.error;
          if (result.StatusCode == HttpStatusCode.OK)
          {
            jData = (JObject)JObject.Parse(result.Html);
          }
          if (jData != null)
          {
            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
          }

          parentForm.InvokeOnUiThreadIfRequired(() =>
          {
            bool success = code == EnumErrorCode.success;
            if (success)
            {
              // Only the data node goes back, serialized without indentation.
              callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None));
            }
            else
            {
              parentForm.ExecuteJavascript("alert('" + Setting.String5 + "');");
            }
          });
        }
        catch (Exception ex)
        {
          LogHelper.Log("likeFindå‡ºé”™" + ex.ToString());
        }
      });
    }

    public void GetAllLikes(string json, string callback)
    {
      Task.Run(() =>
      {
        try
        {
          var obj = JsonConvert.DeserializeObject<JObject>(json);
          // Null JSON text ends the task silently, with no alert.
          if (obj == null)
          {
            return;
          }

          // Page and size are read before the call so they can be written into the reply's data
          // object.
          int page = CheckData.Check_Int(obj["page"]);
          int size = CheckData.Check_Int(obj["size"]);

          var result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/getAllLikes", JsonConvert.DeserializeObject(json));

          bool success = false;
          JObject jData = null;
          if (result.StatusCode == HttpStatusCode.OK)
          {
            jData = JsonConvert.DeserializeObject(result.Html) as JObject;
          }

          if (jData != null && (EnumErrorCode)CheckData.Check_Int(jData["code"]) == EnumErrorCode.success)
          {
            success = true;
          }

          parentForm.InvokeOnUiThreadIfRequired(() =>
          {
            if (success)
            {
              jData["data"]["page"] = page;
              jData["data"]["size"] = size;

              // JavaScriptStringEncode escapes quotes and backslashes so the JSON fits inside the
              // single-quoted argument of the page function named by callback.
              parentForm.ExecuteJavascript(string.Format("{0}('{1}');", callback, System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None))));
            }
            else
            {
              parentForm.ExecuteJavascript("alert('" + Setting.String1 + "');");
            }
          });
        }
        catch (Exception ex)
        {
          LogHelper.Log("getAllLikeså‡ºé”™" + ex.ToString());
        }
      });
    }
  }
}
