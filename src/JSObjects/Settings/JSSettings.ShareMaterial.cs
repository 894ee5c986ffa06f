/*
 * Two script-callable methods each parse a JSON argument into a JObject and open a modal dialog on
 * the UI thread, filling its properties from fields of that object. When the user confirms with
 * OK, the dialog's JSON result is parsed again and placed after the callback name between fixed
 * Setting strings, and the parent form runs the resulting script. Exceptions that reach the catch
 * are logged, not rethrown.
 */
using System;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void ShareMaterial(string json, string callback)
        {
            try
            {
                JObject obj = null;

                obj = JsonConvert.DeserializeObject<JObject>(json);
                // An input of the JSON literal null gives no object, so the method returns without
                // opening a dialog or calling back.
                if (obj == null)
                {
                    return;
                }

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    frmMPShareMaterial frm = new frmMPShareMaterial();

                    frm.AppID = CheckData.Check_String(obj[Setting.String38]);
                    frm.Media_type = CheckData.Check_Int(obj[Setting.String31]);
                    frm.Multiple = CheckData.Check_Int(obj[Setting.String37]);
                    // Any result other than OK skips the callback entirely.
                    if (DialogResult.OK == frm.ShowDialog())
                    {
                        // Parsing and calling ToString writes MediaContent back out as JSON text;
                        // if parsing yields null, the ?. inserts nothing between the fixed
                        // strings.
                        this.parentForm.ExecuteJavascript(callback + Setting.String16 + JsonConvert.DeserializeObject(frm.MediaContent)?.ToString() + Setting.String17);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.String36 + ex.ToString());
            }
        }


        public void codeTemplateMPData(string json, string callback)
        {
            try
            {
                JObject obj = null;

                obj = JsonConvert.DeserializeObject<JObject>(json);
                if (obj == null)
                {
                    return;
                }

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    frmMPTemplate frm = new frmMPTemplate();

                    frm.AppID = CheckData.Check_String(obj[Setting.String38]);
                    frm.Content = CheckData.Check_String(obj[Setting.String26]);
                    if (DialogResult.OK == frm.ShowDialog())
                    {
                        // The callback receives two values, Content and then AppData, separated by
                        // Setting.String33.
                        this.parentForm.ExecuteJavascript(callback + Setting.String16 + JsonConvert.DeserializeObject(frm.Content)?.ToString() + Setting.String33 + JsonConvert.DeserializeObject(frm.AppData)?.ToString() + Setting.String17);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.String34 + ex.ToString());
            }
        }

    }
}
