/*
 * Exposes work-order actions to the embedded browser page through CefSharp. Most public methods
 * check that their JavaScript callback can still run, then hand the work to CommonEvents on
 * parentForm's UIThread. The two export methods take a JSON payload and parse it into order and
 * message arrays. They enforce the AppGlobal export limit, ask for a target path with an SFD form,
 * and call ExportToExcel. That method returns a bool, so the caller can show either a warning or
 * an offer to open the file. The only shared state is parentForm and the AppGlobal settings read
 * on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Controls;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Custom;
using LandaTix.Forms;
using LandaTix.Code.UIHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
        /// <summary>
        /// 获取工单答复
        /// </summary>
        /// <param name="callback"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void workOrderGetReply(IJavascriptCallback callback)
		{
			// A callback that can no longer execute means the page side is gone, so the request is
			// silently dropped and nothing is opened.
			if (callback.CanExecute)
			{
				// The work goes to the thread pool first and only from there to
				// parentForm.UIThread, so the JavaScript binding call returns without waiting on
				// the page dialog.
				Task.Run(delegate
				{
					this.parentForm.UIThread(delegate
					{
						// 调用工单答复页面
						LandaTix.Code.Common.CommonEvents.CallWorkOrderPage(Operate.reply, null, 0, "");

					});
				});
			}
		}

        /// <summary>
        /// 客服，客户查询工单快捷答复开关
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workorderFastreplySearch(string key, IJavascriptCallback callback)
        {
            if (callback.CanExecute)
            {
                // The callback is answered from the thread-pool task itself and does not go
                // through UIThread, because only AppGlobal flags are read.
                Task.Run(delegate
                {
                    string sval = "1";
                    // Only the exact key "workorder.getlist" selects the customer switch. Any
                    // other key, null included, falls through to the service switch.
                    if (key == "workorder.getlist")
                    {
                        if (AppGlobal.IsOpenWorkorderFastReplyForCustomer == false)
                        {
                            sval = "0";
                        }
                    }
                    else {
                        if (AppGlobal.IsOpenWorkorderFastReplyForService == false)
                        {
                            sval = "0";
                        }
                    }

                    // The page receives status "1" when the chosen switch is open and "0" when it
                    // is closed. For example, key "workorder.getlist" with
                    // IsOpenWorkorderFastReplyForCustomer false yields "0".
                    callback.ExecuteAsyncJsonResult(new
                    {
                        status = sval
                    });
                });
        
            }
        }

        /// <summary>
        /// 获取工单关联客户所有
        /// </summary>
        /// <param name="param">门店编号_工单编号</param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderGetCustomer(string param, IJavascriptCallback callback)
        {
            if (callback.CanExecute)
            {
                Task.Run(delegate
                {
                    // The raw param string and the callback are passed on unchanged, so parsing of
                    // the documented store/order format and the reply to the page both happen
                    // inside CommonEvents.workOrderGetCustomer.
                    this.parentForm.UIThread(delegate
                    {
                        LandaTix.Code.Common.CommonEvents.workOrderGetCustomer(param, callback);
                    });
                });

            }
        }


        /// <summary>
        /// 设置工单和客户关联关系
        /// </summary>
        /// <param name="param">门店编号_客户编号_工单编号</param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderEditCustomer(string param, IJavascriptCallback callback)
        {
            if (callback.CanExecute)
            {
                Task.Run(delegate
                {
                    this.parentForm.UIThread(delegate
                    {
                        LandaTix.Code.Common.CommonEvents.workOrderEditCustomer(param, callback);
                    });
                });

            }
        }

        /// <summary>
        /// 设置工单和客户标签关联关系
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderEditCustomerTags(string param, IJavascriptCallback callback)
        {
            if (callback.CanExecute)
            {
                Task.Run(delegate
                {
                    this.parentForm.UIThread(delegate
                    {
                        // The caller's callback is not forwarded, so the page gets no reply from
                        // this method; only param reaches the customer-tag page.
                        LandaTix.Code.Common.CommonEvents.CallWorkOrderPage(Operate.customertag, param, 0, "");

                    });
                });
            }
        }

        /// <summary>
        /// 新增工单留言
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderAddMessage(string param, IJavascriptCallback callback)
        {
            if (callback.CanExecute)
            {
                Task.Run(delegate
                {
                    this.parentForm.UIThread(delegate
                    {
                        // Like the tag editor, this opens the private-message page with param and
                        // leaves the callback unused.
                        LandaTix.Code.Common.CommonEvents.CallWorkOrderPage(Operate.addprivatemessage, param, 0, "");

                    });
                });
            }
        }

        /// <summary>
        /// 选择图片
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderUploadImg(IJavascriptCallback callback)
        {
            if (callback.CanExecute)
            {
                int maxsize = 4;

                // Unlike its neighbours, this goes straight to UIThread without Task.Run. It
                // passes the callback on so the page opened by CallWorkOrderPageContinue can
                // report the chosen image back.
                this.parentForm.UIThread(delegate
                {
                    // maxsize is sent as the string "4", which becomes the uploadImg operation's
                    // parameter.
                    LandaTix.Code.Common.CommonEvents.CallWorkOrderPageContinue(callback,Operate.uploadImg, maxsize.ToString(), 0, "");

                });

            }
        }


        /// <summary>
        /// 工单查询功能初始化
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderQueryInit(IJavascriptCallback callback)
        {
            if (callback.CanExecute)
            {
                Task.Run(delegate
                {
                    this.parentForm.UIThread(delegate
                    {
                        LandaTix.Code.Common.CommonEvents.runwebjsFunction("MCWorkOrderQueryInitCallBack", callback);

                    });
                });
            }
        }

        /// <summary>
        /// 客服，管理员查询工单列表

        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workorderQuery(string param, IJavascriptCallback callback, IJavascriptCallback errorCallback)
        {
            if (callback.CanExecute)
            {
                Task.Run(delegate
                {
                    this.parentForm.UIThread(delegate
                    {
                        // Both callbacks are forwarded, but only the success callback is checked
                        // for CanExecute beforehand.
                        LandaTix.Code.Common.CommonEvents.CallWOrkOrderQueryPage(param,callback, errorCallback);

                    });
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workorderExport(string param)
        {
            try
            {

                // The whole export, including the dialogs, runs inside the UIThread delegate
                // because it shows forms owned by parentForm.
                this.parentForm.UIThread(delegate
                {
                    
                        // The payload must deserialize into FWorkOrderExportAPIResult, supplying
                        // ordercount, orderlist and messagelist.
                        var jo = Newtonsoft.Json.JsonConvert.DeserializeObject<FWorkOrderExportAPIResult>(param);

                        // The limit is inclusive. An ordercount equal to WorkOrderExcelExportCount
                        // is exported, while one above it only shows the warning and writes
                        // nothing.
                        if (jo.ordercount <= AppGlobal.WorkOrderExcelExportCount)
                        {

                            string title = GetString(64693);
                            SFD sfd = new SFD();
                            // After ShowForm returns, the code reads sfd.Result and sfd.path, so
                            // the SFD form must have set both by then.
                            CommonLib.ShowForm(sfd, parentForm);
                            if ((Operation)sfd.Result == Operation.OK)
                            {
                                // messagelist is passed here, so this export adds message sheets
                                // after the order sheets.
                                if (!ExportToExcel(sfd.path, jo.orderlist, jo.messagelist))
                                {
                                    CommonLib.ShowWarningMsg(title, GetString(64745), true);
                                }
                                else
                                {
                                    // Any answer other than Cancel opens the written file through
                                    // FMain.StartProcess.
                                    if (CommonLib.ShowConfirmMsg(title, GetString(64787), true) != DialogResult.Cancel)
                                    {
                                        FMain.StartProcess(sfd.path, "");
                                    }
                                }
                            }
                        }
                        else
                        {
                            CommonLib.ShowWarningMsg(Res.Public.String1, GetString(62612), true);
                        }
                  
                });
            }
            catch (Exception ex) {
                LogHelper.Log(GetString(53998) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workorderDetailExport(string param)
        {
            try
            {

                this.parentForm.UIThread(delegate
                {
                    
                    // The detail payload type is used here, and only its orderlist is exported.
                    // Everything else mirrors workorderExport.
                    var jo = Newtonsoft.Json.JsonConvert.DeserializeObject<FWorkOrderDetailsExportAPIResult>(param);

                    if (jo.ordercount <= AppGlobal.WorkOrderExcelExportCount)
                    {

                        string title = GetString(64693);
                        SFD sfd = new SFD();
                        CommonLib.ShowForm(sfd, parentForm);
                        if ((Operation)sfd.Result == Operation.OK)
                        {
                            // The message list is omitted, so ExportToExcel writes order sheets
                            // only.
                            if (!ExportToExcel(sfd.path, jo.orderlist))
                            {
                                CommonLib.ShowWarningMsg(title, GetString(64745), true);
                            }
                            else
                            {
                                if (CommonLib.ShowConfirmMsg(title, GetString(64787), true) != DialogResult.Cancel)
                                {
                                    FMain.StartProcess(sfd.path, "");
                                }
                            }
                        }
                    }
                    else
                    {
                        CommonLib.ShowWarningMsg(Res.Public.String1, GetString(62612), true);
                    }

                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(53998) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ExportToExcel(string filename, JArray orderlist, JArray messagelist = null)
        {
            // flag stays false on every early return and on any exception, and it becomes true
            // only after the workbook has been written.
            bool flag = false;
            try
            {
                // A null order list returns false before the file is created, so no empty file is
                // left behind.
                if (orderlist == null)
                {
                    return flag;
                }

                IWorkbook workbook = null;
                ISheet sheet = null;
                Dictionary<string, string> columns = new Dictionary<string, string>();

                // FileMode.Create truncates or creates the target before any sheet is built. A
                // later failure can therefore leave an empty or partial file at the chosen path.
                using (var stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite))
                {
                    // The extension is lowercased before comparison, so mixed-case extensions pick
                    // the same workbook type. HSSFWorkbook writes the legacy binary Excel format
                    // and XSSFWorkbook writes the Open XML format.
                    string extension = Path.GetExtension(filename).ToLower();
                    // Any extension matching neither string leaves workbook null. The first sheet
                    // creation then throws, which lands in the catch and returns false.
                    if (extension == GetString(54040))
                    {
                        workbook = new HSSFWorkbook();
                    }
                    else if (extension == GetString(54052))
                    {
                        workbook = new XSSFWorkbook();
                    }

                    // iMaxExcelRecords counts data rows on the current sheet, and its zero value
                    // triggers a new sheet with a header. iRow is the next row index, and
                    // xlsx_file_seq numbers the sheets.
                    int iMaxExcelRecords = 0;
                    int iRow = 0;
                    int xlsx_file_seq = 1;//第一种表单xlsx文件顺序
                    int iColumn = 0;

                    List<string> excelTitle = null;
                    IRow excelRow = null;

                    // Each key is a JSON field name read from an order, and each value is its
                    // column header. Add throws on a repeated key, so every key must be distinct.
                    columns.Clear();
                    columns.Add(GetString(54066), GetString(54080));
                    columns.Add(GetString(54092), GetString(54108));
                    columns.Add(GetString(17310), GetString(54120));
                    columns.Add(GetString(17324), GetString(54132));
                    columns.Add(GetString(54144), GetString(54158));
                    columns.Add(GetString(54166), GetString(54188));
                    columns.Add(GetString(54196), GetString(54210));
                    columns.Add(GetString(54220), GetString(54240));
                    columns.Add(GetString(54250), GetString(54274));
                    columns.Add(GetString(54286), GetString(54308));
                    columns.Add(GetString(54320), GetString(54342));
                    columns.Add(GetString(54356), GetString(54372));
                    columns.Add(GetString(54384), GetString(54404));
                    columns.Add(GetString(54416), GetString(54440));
                    columns.Add(GetString(54452), GetString(54476));
                    columns.Add(GetString(18680), GetString(54486));

                    foreach (var value in orderlist)
                    {
                        if (iMaxExcelRecords == 0)
                        {
                            sheet = workbook.CreateSheet(GetString(54498) + xlsx_file_seq.ToString());
                            iColumn = 0;
                            excelRow = sheet.CreateRow(0);

                            // Headers are written from Values and data cells from Keys. The two
                            // enumerations of one Dictionary come in matching order, so header i
                            // always sits above field i.
                            foreach (string title_val in columns.Values.ToList())
                            {
                                ICell cell = excelRow.CreateCell(iColumn, CellType.String);
                                cell.SetCellValue(title_val);
                                iColumn++;
                            }
                        }

                        iRow++;
                        excelTitle = columns.Keys.ToList();
                        excelRow = sheet.CreateRow(iRow);

                        for (int j = 0; j < excelTitle.Count; j++)
                        {
                            ICell cell = excelRow.CreateCell(j, CellType.String);

                            // For a JObject, a missing field yields null here rather than
                            // throwing.
                            string val = (string)value[excelTitle[j]];

                            val = CheckData.ClearHtmlTags(val, false);

                            // A value equal to the GetString(54522) string is written as an empty
                            // cell.
                            if (val == GetString(54522))
                            {
                                val = "";
                            }

                            cell.SetCellValue(val);

                        }
                        iMaxExcelRecords++;

                        // The reset happens only after the count exceeds 60000, so each sheet
                        // holds up to 60001 data rows below its header. For example, 130000 orders
                        // give sheets 1 and 2 with 60001 rows each and sheet 3 with 9998.
                        if (iMaxExcelRecords > 60000)
                        {
                            iMaxExcelRecords = 0;
                            iRow = 0;
                            xlsx_file_seq++;
                        }
                    }

                    if (messagelist != null)
                    {
                        // The counters restart so message sheets are numbered from 1 again under
                        // their own name prefix, after all order sheets.
                        iMaxExcelRecords = 0;
                        iRow = 0;
                        xlsx_file_seq = 1;
                        iColumn = 0;

                        columns.Clear();
                        columns.Add(GetString(44768), GetString(54564));
                        columns.Add(GetString(44784), GetString(54574));
                        columns.Add(GetString(54584), GetString(54602));
                        columns.Add(GetString(17324), GetString(54614));
                        columns.Add(GetString(54250), GetString(54274));

                        // An empty message array adds no sheet at all, not even a header-only one.
                        if (messagelist.Count > 0)
                        {
                            foreach (var message in messagelist)
                            {
                                if (iMaxExcelRecords == 0)
                                {
                                    sheet = workbook.CreateSheet(GetString(54626) + xlsx_file_seq.ToString());
                                    iColumn = 0;
                                    excelRow = sheet.CreateRow(0);

                                    foreach (string title_val in columns.Values.ToList())
                                    {
                                        ICell cell = excelRow.CreateCell(iColumn, CellType.String);
                                        cell.SetCellValue(title_val);
                                        iColumn++;
                                    }
                                }

                                iRow++;
                                excelTitle = columns.Keys.ToList();
                                excelRow = sheet.CreateRow(iRow);

                                for (int j = 0; j < excelTitle.Count; j++)
                                {
                                    ICell cell = excelRow.CreateCell(j, CellType.String);
                                    // Unlike the order cells, a missing field here is not
                                    // tolerated. ToString on the null result throws, the catch
                                    // runs, and the method returns false.
                                    cell.SetCellValue(message[excelTitle[j]].ToString());
                                }
                                iMaxExcelRecords++;

                                if (iMaxExcelRecords > 60000)
                                {
                                    iMaxExcelRecords = 0;
                                    iRow = 0;
                                    xlsx_file_seq++;
                                }
                            }
                        }
                    }

                    // The workbook is written only after all sheets are complete, so nothing is
                    // saved to the stream until this point.
                    workbook.Write(stream);
                    stream.Close();
                }

                flag = true;

            }
            catch (Exception exception)
            {
                // A failure is logged and swallowed, and the caller learns of it only through the
                // false return.
                LogHelper.Log(GetString(54664) + exception.ToString());
            }

            return flag;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTypeName(List<DictionaryItem> list, int typeid)
        {
            // Find returns the first item whose id matches, so with duplicate ids the earliest
            // entry wins.
            var dictcts = list.Find(d => d.id == typeid);
            // An unmatched id gives an empty string. For example, a list with ids 1 and 2 and
            // typeid 3 returns "".
            if (dictcts == null)
                return "";
            return dictcts.name;
        }



    }
}
