/*
 * Supplies the ticket settings page with two server lists through JavaScript callbacks. Both
 * methods run an authenticated POST on a thread-pool task and return the parsed reply on HTTP 200.
 * On any other status they show a network-failure message and replace a list element's HTML with
 * failure text from the page's I18N tables. After the task, GetQTypeList passes the reply's data
 * node to the callback and GettSponsorCreditList passes one top-level field, while exceptions are
 * logged.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettingsQTiket
    {
        [BindingExcludeAttribute]
        public async void GetQTypeList(string callback)
        {
            bool success = false;
            JObject jData = null;
            try
            {
                jData = await Task.Run(() =>
                {
                    // This posts to /setting/question/limit with no request body.
                    var result = HttpModule.HttpPost_WithAuth($"{Config.ServerURL}/setting/question/limit", null);


                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // On HTTP 200 the whole parsed reply is handed back, and its data node is
                        // picked out after the task completes.
                        var temp = JsonConvert.DeserializeObject(result.Html) as JObject;
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(temp["code"]);

                        return temp as JObject;
                    }
                    else
                    {
                        // On any other status the page is told directly, with a message plus
                        // failure text written into #ticket_type_list.
                        this.parentForm.Invoke(new Action(() =>
                        {
                            this.parentForm.ExecuteJavascript($"I18N.layer.msg(I18N.lang.getflagdatafailnet);$('#ticket_type_list').html(I18N.lang.loaddatafailtips);");
                        }));
                    }

                    return null;
                });

                if (jData == null)
                {
                    success = false;
                }
                else
                {
                    success = true;
                }


                // The callback receives the node under the StringTable.Get(11286) key, compactly
                // serialized; an exception here is logged by the catch below.
                this.parentForm.ExecuteJavascript(string.Concat(callback, "(", JsonConvert.SerializeObject(jData[StringTable.Get(11286)], Formatting.None), ")"));
            }
            catch (Exception ext)
            {
                LogHelper.Log("JSWindow.Position：" + ext.ToString());
            }
        }

        [BindingExcludeAttribute]
        public async void GettSponsorCreditList(int page, int size, string callback)
        {
            bool success = false;
            JObject jData = null;
            try
            {
                jData = await Task.Run(() =>
                {
                    // Page and size are sent as the members of an anonymous object built from the
                    // method's arguments.
                    var result = HttpModule.HttpPost_WithAuth($"{Config.ServerURL}/setting/creditlog/myslist", new { page = page, size = size });

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var temp = JsonConvert.DeserializeObject(result.Html) as JObject;
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(temp["code"]);

                        // Both paging fields in the reply are rewritten through
                        // CheckData.Check_Int, so they are stored as integer values.
                        temp[StringTable.Get(49962)] = CheckData.Check_Int(temp[StringTable.Get(49962)]);
                        temp[StringTable.Get(40020)] = CheckData.Check_Int(temp[StringTable.Get(40020)]);

                        return temp as JObject;
                    }
                    else
                    {
                        // On a non-200 status the network message is shown and failure text is
                        // written into #sponsor_credit_list.
                        this.parentForm.Invoke(new Action(() =>
                        {
                            this.parentForm.ExecuteJavascript($"I18N.layer.msg(I18N.lang.getflagdatafailnet);$('#sponsor_credit_list').html(I18N.lang.loaddatafailtips);");
                        }));
                    }


                    return null;
                });

                if (jData == null)
                {
                    success = false;
                }
                else
                {
                    success = true;
                }


                // The field is inserted as its plain text, not JSON-serialized, e.g. a value of 20
                // produces callback(20).
                this.parentForm.ExecuteJavascript($"{callback}({jData[StringTable.Get(40020)]})");
            }
            catch (Exception ext)
            {
                LogHelper.Log("JSQTiket.GettSponsorCreditList：" + ext.ToString());
            }
        }
    }
}
