/*
 * Three handlers each turn a visitor id into a cached session and post that session's accessway
 * and the id to a server endpoint with authentication. The id comes either straight from the
 * caller or from the E_id field of a JSON string. A reply counts only when the status is HTTP 200
 * and the body parses to a JSON object, in which case its E_ret integer becomes the result code.
 * The user-image handler then calls back into the page on the UI thread. Exceptions are caught and
 * logged per handler.
 */
using System;
using System.Net;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        void OnChangeUserImage(string visitorid)
        {
            try
            {
				// A null or empty id ends the call with no request and no page callback.
				if (string.IsNullOrEmpty(visitorid))
				{
					return;
				}

				// Without a cached session there is no accessway to send, so nothing is posted.
				var session = SessionCacheManager.GetSessionItem(visitorid);

				if (session == null)
				{
					return;
				}

				LandaTix.Code.Common.HttpResult res = HttpModule.HttpPost_WithAuth(Config.ServerURL+"/UploadPhotoFromCef", new
				{
					accessway=session.accessway,
					visitorid=visitorid
				});

				JObject rr=null;

				// Starts as error, so a non-200 status or a body that is not a JSON object keeps
				// it as error.
				EnumErrorCode code = EnumErrorCode.error;

				if (res.StatusCode==System.Net.HttpStatusCode.OK)
				{
					// The non-generic deserialize with "as" turns a JSON array or scalar body into
					// null instead of throwing.
					rr=JsonConvert.DeserializeObject(res.Html) as JObject;

					if (rr!=null)
					{					
						// The E_ret integer is cast straight to the enum, so any value other than
						// the error member passes the check below.
						code= (EnumErrorCode)CheckData.Check_Int(rr[Consts.E_ret]);
					}
				}

				parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
				{
					if (code != EnumErrorCode.error)
					{
						// The page receives the cached session, serialized with the shared date
						// converter, not the server reply.
						parentForm.ExecuteJavascript("FrmMain_SetUserPhoto_Callback(" +JsonConvert.SerializeObject(session, Formatting.None, Consts.DateTimeConverter)+")");
					}
				}));
            }
            catch (Exception e)
            {
                // Catching here keeps network, parse and cast failures from escaping the handler;
                // the page then gets no callback.
                LogHelper.Log($"MainForm->OnChangePhoto:{e.ToString()}");
            }
        }

        void OnChangePhoto(string json)
        {
            try
            {
                // Malformed JSON throws and is logged below, while a JSON null literal yields
                // null.
                JObject obj = JsonConvert.DeserializeObject<JObject>(json);

                if (obj == null)
                {
                    return;
                }

                var id = CheckData.Check_String(obj[Consts.E_id]);

                if (string.IsNullOrEmpty(id))
                {
                    return;
                }

                var session = SessionCacheManager.GetSessionItem(id);

                if (session == null)
                {
                    return;
                }

                // Same request body as the user-image upload, sent to a different endpoint.
                LandaTix.Code.Common.HttpResult res = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/UploadImgFromCef", new
                {
                    accessway = session.accessway,
                    visitorid = id
                });

                JObject rr = null;

                EnumErrorCode code = EnumErrorCode.error;

                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    rr = JsonConvert.DeserializeObject(res.Html) as JObject;

                    if (rr != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(rr[Consts.E_ret]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                }));
            }
            catch (Exception e)
            {
                LogHelper.Log($"MainForm->OnChangePhoto:{e.ToString()}");
            }
        }

        void OnUploadFile(string json)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(json);

                if (obj == null)
                {
                    return;
                }

                // Same E_id key and lookup steps as the photo handler above.
                var id = CheckData.Check_String(obj[Consts.E_id]);

                if (string.IsNullOrEmpty(id))
                {
                    return;
                }

                var session = SessionCacheManager.GetSessionItem(id);

                if (session == null)
                {
                    return;
                }

                // Posts the same accessway and visitor id body to the file endpoint.
                LandaTix.Code.Common.HttpResult res = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/UploadFileFromCef", new
                {
                    accessway = session.accessway,
                    visitorid = id
                });

                JObject rr = null;

                EnumErrorCode code = EnumErrorCode.error;

                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    rr = JsonConvert.DeserializeObject(res.Html) as JObject;

                    if (rr != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(rr[Consts.E_ret]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                }));
            }
            catch (Exception e)
            {
                LogHelper.Log($"MainForm->OnUploadFile:{e.ToString()}");
            }
        }
    }
}
