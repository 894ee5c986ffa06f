/*
 * Reads a reply list from an uploaded file in one of four source formats, chosen by the isource
 * field, and turns it into a table with nick, hot, content and type columns. Sources 1 to 3 copy
 * rows into the ReplyItemList of a fresh DataImportReplay, while source 0 uses the table as read.
 * The table is then checked, turned into JSON and posted to the server. Each early exit reports to
 * the parent form through SendToFrm with one of outer's Notify actions. A finished post reports
 * through jsonResult.doSend, and any exception is reported and logged.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		private sealed partial class ReplyImportScope
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ImportReply()
			{
				bool flag;
				bool flag2;
				DataRow value2;
				DataRow value3;
				DataRow value4;
				DataRow value5;
				JObject jObject;
				bool item;
				try
				{
					// The result keeps a reference to this scope so that doSend, run later on the
					// form, can reach it.
					MGJsonResult jsonResult = new MGJsonResult();
					jsonResult.scope = this;
					DataTable dataTable = null;
					DataImportReplay replayData = null;
					// Source 0 passes the read table on unchanged, so its columns must already
					// carry the CI_ names or the column check further down rejects it.
					if (isource == 0)
					{
						dataTable = (filename.File2DataTable2003(0) as DataTable);
					}
					else if (isource == 1)
					{
						DataTable dataTable2 = filename.File2DataTable2003(0) as DataTable;
						// An empty or unreadable file is reported here and returns before the
						// shared no-data check.
						if (dataTable2 == null || dataTable2.Rows.Count == 0)
						{
							outer.owner.parentForm.SendToFrm(new Action(outer.NotifyFileEmpty));
							return;
						}
						replayData = new DataImportReplay();
						// ReplyTypeList gets three columns for type definitions, and ReplyItemList
						// gets five for the replies themselves.
						DataColumn column = new DataColumn(Res.CD_sName, typeof(int));
						DataColumn column2 = new DataColumn(Res.CD_nKey, typeof(string));
						DataColumn column3 = new DataColumn(Res.CD_sKey, typeof(int));
						replayData.ReplyTypeList.Columns.Add(column);
						replayData.ReplyTypeList.Columns.Add(column2);
						replayData.ReplyTypeList.Columns.Add(column3);
						DataColumn column4 = new DataColumn(Res.CI_sNick, typeof(string));
						DataColumn column5 = new DataColumn(Res.CI_sHot, typeof(string));
						DataColumn column6 = new DataColumn(Res.CI_sContent, typeof(string));
						DataColumn column7 = new DataColumn(Res.CI_nHot, typeof(int));
						DataColumn column8 = new DataColumn(Res.CI_nType, typeof(int));
						replayData.ReplyItemList.Columns.Add(column4);
						replayData.ReplyItemList.Columns.Add(column5);
						replayData.ReplyItemList.Columns.Add(column6);
						replayData.ReplyItemList.Columns.Add(column7);
						replayData.ReplyItemList.Columns.Add(column8);
						int replyTypeKey = 0;
						string replyTypeName = string.Empty;
						int replyTypeNo = 0;
						string empty = string.Empty;
						int num = 0;
						// Each row becomes either a type definition or a reply item.
						foreach (DataRow dataRow in dataTable2.Rows)
						{
							replyTypeNo = Convert.ToInt32(dataRow[Res.CD_sName]);
							replyTypeKey = Convert.ToInt32(dataRow[Res.RC_nType]);
							replyTypeName = Convert.ToString(dataRow[Res.CI_sHot]);
							empty = Convert.ToString(dataRow[Res.RC_sContent]);
							// This is checked on every row. When the column is absent, num keeps
							// its last value, which starts at 0, so all items get 0.
							flag = (dataTable2.Columns.IndexOf(Res.CQ_nHot) > -1);
							if (flag)
							{
								num = Convert.ToInt32(dataRow[Res.CQ_nHot]);
							}
							// A type key of -1 or blank content marks a type row. A key of -1 is
							// stored as 0, and a key of 5 is stored as 5.
							if (replyTypeKey == -1 || string.IsNullOrWhiteSpace(empty))
							{
								value2 = replayData.ReplyTypeList.NewRow();
								value2[Res.CD_sName] = replyTypeNo;
								value2[Res.CD_nKey] = replyTypeName;
								value2[Res.CD_sKey] = ((replyTypeKey == -1) ? 0 : replyTypeKey);
								replayData.ReplyTypeList.Rows.Add(value2);
							}
							else
							{
								// Content is URL-decoded before it is stored, so "a%20b" or "a+b"
								// both become "a b".
								empty = HttpUtility.UrlDecode(empty);
								value3 = replayData.ReplyItemList.NewRow();
								// The type name is looked up among type rows already added. A type
								// that appears later in the file than its items is not found.
								value4 = replayData.ReplyTypeList.Select(Res.CQ_nType + replyTypeKey.ToString()).FirstOrDefault<DataRow>();
								// Without a matching type row, or when its name is blank, the item
								// falls back to REPLY_COMMON.
								flag2 = (value4 != null && !string.IsNullOrWhiteSpace(value4[Res.CD_nKey].ToString()));
								if (flag2)
								{
									value3[Res.CI_sNick] = value4[Res.CD_nKey].ToString();
								}
								else
								{
									value3[Res.CI_sNick] = Res.REPLY_COMMON;
								}
								value3[Res.CI_sHot] = replyTypeName;
								value3[Res.CI_sContent] = empty;
								value3[Res.CI_nHot] = num;
								value3[Res.CI_nType] = 0;
								replayData.ReplyItemList.Rows.Add(value3);
							}
						}
						// Only item rows go on. Type rows served only to name the items.
						dataTable = replayData.ReplyItemList;
					}
					else if (isource == 2)
					{
						// Each CSV row maps straight to an item, with hot and type both set to 0.
						DataTable dataTable3 = filename.File2DataTable2005_CSV2(Res.SH_REPLAYCONTENT);
						string empty2 = string.Empty;
						string empty3 = string.Empty;
						string empty4 = string.Empty;
						// A missing column or bad value in any row throws. It is reported as an
						// invalid CSV, and nothing is sent.
						try
						{
							replayData = new DataImportReplay();
							DataColumn column9 = new DataColumn(Res.CI_sNick, typeof(string));
							DataColumn column10 = new DataColumn(Res.CI_sHot, typeof(string));
							DataColumn column11 = new DataColumn(Res.CI_sContent, typeof(string));
							DataColumn column12 = new DataColumn(Res.CI_nHot, typeof(int));
							DataColumn column13 = new DataColumn(Res.CI_nType, typeof(int));
							replayData.ReplyItemList.Columns.Add(column9);
							replayData.ReplyItemList.Columns.Add(column10);
							replayData.ReplyItemList.Columns.Add(column11);
							replayData.ReplyItemList.Columns.Add(column12);
							replayData.ReplyItemList.Columns.Add(column13);
							foreach (DataRow dataRow3 in dataTable3.Rows)
							{
								empty2 = Convert.ToString(dataRow3[Res.C_sNick]);
								empty3 = Convert.ToString(dataRow3[Res.C_sQuickCmd]);
								empty4 = Convert.ToString(dataRow3[Res.C_sContent]);
								empty4 = HttpUtility.UrlDecode(empty4);
								value4 = replayData.ReplyItemList.NewRow();
								// A blank nick falls back to REPLY_COMMON, as in the other
								// sources.
								value4[Res.CI_sNick] = (string.IsNullOrWhiteSpace(empty2) ? Res.REPLY_COMMON : empty2);
								value4[Res.CI_sHot] = empty3;
								value4[Res.CI_sContent] = empty4;
								value4[Res.CI_nHot] = 0;
								value4[Res.CI_nType] = 0;
								replayData.ReplyItemList.Rows.Add(value4);
							}
							dataTable = replayData.ReplyItemList;
						}
						catch
						{
							outer.owner.parentForm.SendToFrm(new Action(outer.NotifyCsvInvalid));
							return;
						}
					}
					else if (isource == 3)
					{
						// This is the same mapping as the CSV branch, but the nick comes from
						// C_sNickXls and failures are reported as an invalid Excel file.
						DataTable dataTable4 = filename.File2DataTable2003(0) as DataTable;
						string empty5 = string.Empty;
						string empty6 = string.Empty;
						string empty7 = string.Empty;
						try
						{
							replayData = new DataImportReplay();
							DataColumn column14 = new DataColumn(Res.CI_sNick, typeof(string));
							DataColumn column15 = new DataColumn(Res.CI_sHot, typeof(string));
							DataColumn column16 = new DataColumn(Res.CI_sContent, typeof(string));
							DataColumn column17 = new DataColumn(Res.CI_nHot, typeof(int));
							DataColumn column18 = new DataColumn(Res.CI_nType, typeof(int));
							replayData.ReplyItemList.Columns.Add(column14);
							replayData.ReplyItemList.Columns.Add(column15);
							replayData.ReplyItemList.Columns.Add(column16);
							replayData.ReplyItemList.Columns.Add(column17);
							replayData.ReplyItemList.Columns.Add(column18);
							foreach (DataRow dataRow4 in dataTable4.Rows)
							{
								empty5 = Convert.ToString(dataRow4[Res.C_sNickXls]);
								empty6 = Convert.ToString(dataRow4[Res.C_sQuickCmd]);
								empty7 = Convert.ToString(dataRow4[Res.C_sContent]);
								empty7 = HttpUtility.UrlDecode(empty7);
								value5 = replayData.ReplyItemList.NewRow();
								value5[Res.CI_sNick] = (string.IsNullOrWhiteSpace(empty5) ? Res.REPLY_COMMON : empty5);
								value5[Res.CI_sHot] = empty6;
								value5[Res.CI_sContent] = empty7;
								value5[Res.CI_nHot] = 0;
								value5[Res.CI_nType] = 0;
								replayData.ReplyItemList.Rows.Add(value5);
							}
							dataTable = replayData.ReplyItemList;
						}
						catch
						{
							outer.owner.parentForm.SendToFrm(new Action(outer.NotifyExcelInvalid));
							return;
						}
					}
					else
					{
						return;
					}
					// The checks for all sources run in order: no rows, then too many rows, then
					// missing columns.
					if (dataTable == null || dataTable.Rows.Count == 0)
					{
						outer.owner.parentForm.SendToFrm(new Action(outer.NotifyNoData));
						return;
					}
					// The limit is inclusive: 500 rows pass and 501 are rejected.
					if (dataTable.Rows.Count > 500)
					{
						outer.owner.parentForm.SendToFrm(new Action(outer.NotifyTooManyRows));
						return;
					}
					// All four of nick, hot, content and type are required. CI_nHot is not checked
					// here.
					if (!(dataTable.Columns.Contains(Res.CI_sNick) && dataTable.Columns.Contains(Res.CI_sHot) && dataTable.Columns.Contains(Res.CI_sContent)) || !dataTable.Columns.Contains(Res.CI_nType))
					{
						outer.owner.parentForm.SendToFrm(new Action(outer.NotifyColumnsMissing));
						return;
					}
					JArray jArray = new JArray();
					JArray jArray2 = new JArray();
					if (dataTable != null && dataTable.Rows.Count > 0)
					{
						foreach (DataRow dataRow5 in dataTable.Rows)
						{
							// Rows with empty content are dropped and never sent.
							item = (Convert.ToString(dataRow5[Res.CI_sContent]).Length == 0);
							if (item)
							{
								continue;
							}
							jObject = new JObject();
							jObject[Res.CQ_sName] = Convert.ToString(dataRow5[Res.CI_sNick]);
							jObject[Res.CI_sHot] = Convert.ToString(dataRow5[Res.CI_sHot]);
							jObject[Res.CI_sContent] = Convert.ToString(dataRow5[Res.CI_sContent]);
							jObject[Res.CI_nType] = Convert.ToString(dataRow5[Res.CI_nType]);
							jArray.Add(jObject);
							// jArray2 collects each distinct nick once, in first-seen order. For
							// example, nicks A, B, A yield [A, B].
							flag2 = !jArray2.Values<string>().Contains(Convert.ToString(dataRow5[Res.CI_sNick]));
							if (flag2)
							{
								jArray2.Add(Convert.ToString(dataRow5[Res.CI_sNick]));
							}
						}
					}
					JObject jObject2 = new JObject();
					// Both arrays are sent as compact JSON strings, not as nested arrays. imode
					// and kind are also sent as strings.
					jObject2[Res.KEY_ITEM + Res.POSTFIX_LIST] = jArray.ToString(Formatting.None);
					jObject2[Res.KEY_TYPE + Res.POSTFIX_LIST] = jArray2.ToString(Formatting.None);
					jObject2[Res.CS_nImport] = imode.ToString();
					jObject2[Res.CS_nConfirm] = kind.ToString();

					string url = Config.ServerURL + Res.ConfigJsonSName;

					HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, jObject2);

					// Success stays false unless the status is OK, the body parses to an object,
					// and its error code equals success.
					jsonResult.success = false;
					jsonResult.jData = null;

					if (httpResult.hStatusCode == System.Net.HttpStatusCode.OK)
					{
						jsonResult.jData = httpResult.GetResponse() as JObject;

						if (jsonResult.jData != null)
						{
							// The server's numeric error code is read from CS_nErr and cast to
							// EnumErrorCode.
							EnumErrorCode enumErrorCode = (EnumErrorCode)(int)jsonResult.jData[Res.CS_nErr];

							if (enumErrorCode == EnumErrorCode.success)
							{
								jsonResult.success = true;

								// Cached data is reloaded only after the server accepted the
								// import.
								Config.LoadCallMemoryAll();
							}
						}
					}

					// doSend runs on the form after every completed post, whether it succeeded or
					// failed.
					outer.owner.parentForm.SendToFrm(new Action(jsonResult.doSend));
				}
				catch (Exception ex)
				{
					// Any exception, including one from the post or a bad file read, is reported
					// to the form. The full exception text is then logged.
					outer.owner.parentForm.SendToFrm(new Action(outer.NotifyImportError));
					(Res.LOG_IMPORT_REPLY + ex.ToString()).Log();
				}
			}
		}
	}
}
