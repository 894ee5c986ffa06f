/*
 * Two handlers take a JSON request and a JavaScript callback name, post the request with
 * authentication to server settings endpoints, and report the result back to the page. Each
 * handler parses the reply, reads its "code" field, and then switches to the UI thread to call the
 * callback. On success it passes the "data" payload; otherwise it passes null and a message
 * string. Exceptions are logged, and the callback is then not called.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
   public partial class JSSettings
   {
         public  void GetFileLog( string json, string callback)
      {
         try
         {
            // The parsed request is kept so its "name" can be echoed back. If the input
            // deserializes to null, the method returns without calling the callback.
            JObject obj = JsonConvert.DeserializeObject<JObject>(json);
            if (obj == null)
            {
               return;
            }
            string url = Config.ServerURL + "/Setting/GetFileLog";
            JObject jData = null;
            HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
            // A non-200 status, or a 200 body that is not a JSON object, leaves jData null, which
            // the UI step treats as an error.
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
               jData = JsonConvert.DeserializeObject(result.Html) as JObject;
            }
            else
            {
               jData = null;
            }
            // The page call is marshalled to the UI thread because the HTTP request may have run
            // elsewhere.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
               EnumErrorCode code;
               if (jData != null)
               {
                  code = (EnumErrorCode)(CheckData.Check_Int(jData["code"]));
            }
               else
               {
                  code = EnumErrorCode.error;
               }

                  if (code == EnumErrorCode.success)
                  {
                     // Success passes two arguments. For a request name "app.log" the call becomes
                     // callback(<data>,"app.log"), with dates formatted by the shared converter
                     // and an empty string if the name is absent.
                     this.parentForm.ExecuteJavascript(callback  + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None, Consts.DateTimeConverter) + "," + JsonConvert.ToString(obj["name"]?.ToString() ?? string.Empty)  + ")");
               }
                  else
                  {
                     this.parentForm.ExecuteJavascript(callback +"(null,\""+  Setting.String1 +"\")");
               }
            });
         }
         catch (System.Exception e)
         {
            LogHelper.Log("GetFileLog_Error:" + e.ToString());
         }

      }


         public void GetFileInfo( string json, string callback)
      {
         try
         {
            string url = Config.ServerURL + "/Setting/GetFileInfo";
            JObject jData = null;
            HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
               jData = JsonConvert.DeserializeObject(result.Html) as JObject;
            }
            else
            {
               jData = null;
            }
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
               EnumErrorCode code;
               if (jData != null)
               {
                        code = (EnumErrorCode)(CheckData.Check_Int(jData["code"]));
            }
               else
               {
                  code = EnumErrorCode.error;
               }
               if (code == EnumErrorCode.success)
               {

                  // Success here passes only the data, without the shared date converter and
                  // without a second argument.
                  this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
               }
               else
               {
                  this.parentForm.ExecuteJavascript(callback + "(null,\"" + Setting.String1 + "\")");
               }
            });
         }
         catch (System.Exception e)
         {
            LogHelper.Log("GetFileInfo_Error:" + e.ToString());
         }

      }

   }
}
