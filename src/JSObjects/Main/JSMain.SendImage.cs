/*
 * Uploads an operator's image to the chat file service on a background task and then sends it as a
 * message in a visitor's session. A .bmp file is first converted to .jpg in the image cache. Large
 * images are shrunk into a "tmp"-prefixed copy there. After a successful upload, the returned src
 * and thumb URLs build an ImageMessage that is cached locally and then posted to the message
 * gateway. Its cached state is then updated and the page is notified. Failures before the message
 * is built show an error in the page and stop; exceptions are only logged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;
using System.IO;
using LandaTix.Code.Common;
using LandaTix.Code.Models.Message.Chat;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
		#region 上传图片
		public void Send_Image(SessionItem session, string file, int isnote)
        {
			// The work runs off the calling thread, and every page update is marshalled back
			// through InvokeOnUiThreadIfRequired.
			Task.Factory.StartNew(() =>
			{
				try
				{
					var isBitmap = Path.GetExtension(file).EndsWith(".bmp", StringComparison.OrdinalIgnoreCase);
					if (isBitmap)
					{
						var saveBmp_5 = Path.Combine(Config.CacheImageDir, Path.GetFileName(file).ToLower().Replace(".bmp", "") + @".jpg");
						if (!CImageLibrary.SaveBmpToJpg(file, saveBmp_5))
						{
							parentForm.InvokeOnUiThreadIfRequired(() =>
							{
								parentForm.ExecuteJavascript("ShowError('" + LandaTix.Res.Public.String33 + "');");
							});
							return;
						}
						file = saveBmp_5;
					}

					Size size = CImageLibrary.GetImageSize(file);
					var fileInfo = new FileInfo(file);
					// A side over 1500 marks the image as large, so 1600x900 gives true and
					// 1500x1500 gives false.
					bool isCompress = size.Width > 1500 || size.Height > 1500;

					// Because && binds tighter than ||, this shrinks files over
					// Pic_Normal_Size_Max, and also large-dimension images when accessway is 7.
					if (fileInfo.Length > Config.Pic_Normal_Size_Max || isCompress && session.accessway == 7)
					{
						var thumbfile = Path.Combine(Config.CacheImageDir, "tmp" + Path.GetFileName(file));
						bool isDone = false;
						// Files over Pic_Size_Max, and large-dimension images for accessway 7, are
						// thumbnailed with 800 and 1024; the remaining cases go through Compress
						// with 50.
						if (fileInfo.Length > Config.Pic_Size_Max || session.accessway == 7 && isCompress)
						{
							isDone = CImageLibrary.GetThumbnail(file, thumbfile, 800, 1024);
						}
						else
						{
							isDone = CImageLibrary.Compress(file, thumbfile, 50);
						}

						if (!isDone)
						{
							parentForm.InvokeOnUiThreadIfRequired(() =>
							{
								parentForm.ExecuteJavascript("ShowError('" + LandaTix.Res.Public.String33 + "');");
							});
							return;
						}
						file = thumbfile;
					}

					List<FormItem> form = new List<FormItem>();
					form.Add(new FormItem { Value = file, IsFile = true });

					// Code starts as error, so a non-OK status or a body that is not a JSON object
					// counts as a failed upload.
					EnumErrorCode code = EnumErrorCode.error;
					var res = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/file/upload/chat", form);

					JObject jObj = null;
					if (res.StatusCode == HttpStatusCode.OK)
					{
						jObj = JsonConvert.DeserializeObject(res.Html) as JObject;
						if (jObj != null)
						{
							code = (EnumErrorCode)(CheckData.Check_Int(jObj["code"]));
						}
					}

					if (code != EnumErrorCode.success)
					{
						parentForm.InvokeOnUiThreadIfRequired(() =>
						{
							parentForm.ExecuteJavascript("ShowError('" + string.Format(LandaTix.Res.Public.String42, Path.GetFileName(file)) + "');");
						});
						return;
					}

					var imgItem = new ImageMessage();
					imgItem.contenttype = 1;
					// jObj is non-null here, because a success code can only come from a parsed
					// body.
					imgItem.url = CheckData.Check_String(jObj["data"]["src"]);
					imgItem.thumburl = CheckData.Check_String(jObj["data"]["thumb"]);
					imgItem.visitorid = session.visitorid;
					imgItem.sender = Config.OperatorID.ToString();

					var msg = Conversation.BuildMessageItem(EnumMsgType.operatormsg, imgItem, 1);
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						msg.isnote = isnote;
					});
					// The message is cached before the gateway call, so it exists locally even if
					// sending fails; its state is set afterwards.
					MessageCacheManager.AddMessageItem(msg);

					code = EnumErrorCode.error;
					// The gateway gets the temporary clientmsgid as msg and the session's
					// accessway as contenttype.
					res = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/msgGateway/sendAsyncMsg", new { operatorid = Config.OperatorID.ToString(), msg = msg.clientmsgid, url = imgItem.url, thumburl = imgItem.thumburl, contenttype = session.accessway, accountid = session.visitorid, isnote = isnote });
					if (res.StatusCode == HttpStatusCode.OK)
					{
						JObject json = JsonConvert.DeserializeObject(res.Html) as JObject;
						if (json != null)
						{
							code = (EnumErrorCode)(CheckData.Check_Int(json["code"]));
						}
					}

					// The state is 4 when the gateway reports success and 3 otherwise. It is
					// written to the cached message by msgid and reported to the page together
					// with tmpid.
					int status = code == EnumErrorCode.success ? 4 : 3;
					MessageCacheManager.UpdateMessageItem(msg.msgid, new Dictionary<string, object> { { "state", status } });

					var data = new JObject();
					data.Add("msgid", msg.msgid);
					data.Add("tmpid", msg.clientmsgid);
					data.Add("status", status);

					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						ExecuteJs(Config.JsCallbackSiteOp.upload_success, data);
					});
				}
				catch (Exception err)
				{
					LogHelper.Log("图片上传异常:" + err.ToString());
				}
			});
		}
        #endregion
  }
}
