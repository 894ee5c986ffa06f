/*
 * Connects the embedded browser page to the WeWork customer-service settings. Most wework* methods
 * hand their JSON straight back to the page: on a pool thread they evaluate TargetURL followed by
 * a call to the same-named script function, with the payload escaped as one JSON string literal.
 * The wxKeFu* methods instead parse the JSON, send a named command over MainForm's client socket
 * through SendRequestWithJValue, and report the reply or error through XtraAlert; some then run
 * the page's callback script. Most methods share parentForm, using its CurrentBrowser, TargetURL
 * and Invoke, the last to move parsing and alerts onto the form's UI thread.
 */
using CefSharp;
using LandaTix.Forms;
using MiChatResources;
using Mi.UI.Controls;
using Mi.UI.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Model.WeWorkPress.Requests;
using LandaTix.Code.Model.WeWorkPress.Responses;
using LandaTix.Code.Undefined;
using static LandaTix.Code.Undefined.RestClient;
using System.Runtime.CompilerServices;

namespace LandaTix.Code.JSObjects.Settings
{
  public partial class JSSettings
  {

    /// <summary>进群引导语添加群聊</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkAddGroups(string callback, string json)
    {
      // Running on the thread pool lets the caller return at once. The EvaluateScriptAsync task is
      // not awaited, so script errors never come back here.
      Task.Run(() =>
      {
        // JsonConvert.ToString quotes and escapes the payload, so {"id":1} arrives as the single
        // argument "{\"id\":1}" and quotes inside the JSON cannot break the generated call; the
        // page must parse the string itself. TargetURL is prepended verbatim, so it must form a
        // valid script prefix together with the function name.
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkAddGroups(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>更新进群引导语群聊</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkUpdGroups(string callback, string json)
    {
      Task.Run(() =>
      {
        // Same forwarding as weworkAddGroups; only the script function name differs, and it must
        // match a function the page defines.
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkUpdGroups(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>删除进群引导语群聊</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkDelGroups(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkDelGroups(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>获取素材</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkGetMedia(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkGetMedia(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>获取素材--添加素材</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkAddMedia(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkAddMedia(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>
    /// Forwards the media-update payload to the page's weworkUpdMedia function, in the same way as
    /// the other forwarding methods.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkUpdMedia(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkUpdMedia(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>删除素材</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkDelMedia(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkDelMedia(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>添加分组</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkUpdByGroupid(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkUpdByGroupid(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>指定客户列表</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkFans(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkFans(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>所选客户列表</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkBatchUpdByOwner(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkBatchUpdByOwner(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>客户打标签</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkBatchUpdByTags(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkBatchUpdByTags(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>客户回复</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkReply(string callback, string json)
    {
      Task.Run(() =>
      {
        this.parentForm.CurrentBrowser.EvaluateScriptAsync(this.parentForm.TargetURL + "weworkReply(" + JsonConvert.ToString(json) + ")");
      });
    }

    /// <summary>客户导出</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkExportFans(string callback, string json)
    {
      // Unlike the forwarding methods, this one runs on the calling thread, so the message box in
      // the catch also appears on that thread.
      try
      {
        // Parsing into a JObject first acts as a gate: input that parses to null ends the call
        // silently, while malformed JSON throws into the catch.
        JObject obj = JsonConvert.DeserializeObject<JObject>(json);
        if (obj == null)
        {
          return;
        }
        // Invoke blocks until the UI thread has deserialized the text into
        // ExportFlyingBirdRequest, and it rethrows any deserialization error here, so that error
        // reaches the same catch.
        this.parentForm.Invoke((Action)(() =>
        {
          object result = JsonConvert.DeserializeObject<ExportFlyingBirdRequest>(json);
        }));
      }
      catch (Exception ex)
      {
        XtraMessageBox.Show("{=tl4wNsXz}" + ex.ToString());
      }
    }

    /// <summary>上传图片</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkUploadImage(string callback, int istmp = 1, int thumb = 0)
    {
      // Invoke blocks the caller until the form's UI thread has run the delegate.
      this.parentForm.Invoke((Action)(() =>
      {
      }));
    }

    /// <summary>上传录音文件</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkUpVoice(string callback, int istmp = 1)
    {
      this.parentForm.Invoke((Action)(() =>
      {
      }));
    }

    /// <summary>客户语音回复</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void weworkDownloadVoice(string url)
    {
      try
      {
        // WeworkDownloadVoice reports success as a bool; only false produces a message, and
        // success ends silently.
        bool isWeworkDownloadVoice = RestClient.WeworkDownloadVoice(url);

        if (!isWeworkDownloadVoice)
        {
          // The failure message is marshalled to the UI thread, whereas the catch below shows its
          // box on the calling thread.
          this.parentForm.Invoke(new Action(() =>
          {
            XtraMessageBox.Show("{=dCPCsbaG}");
          }));
          return;
        }
      }
      catch (Exception ex)
      {
        XtraMessageBox.Show("{=5GvaUSMz}" + ex.ToString());
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void wxKeFuGet(string json)
    {
      // Work moves to the thread pool so the caller is not blocked by the Invoke below.
      Task.Run(() =>
      {
        object result = null;

        try
        {
          if (string.IsNullOrEmpty(json))
            return;
          // Deserializing inside Invoke runs it on the UI thread, and the captured local carries
          // the result back out. Invoke rethrows any JsonException here, so malformed JSON reaches
          // the catch below.
          this.parentForm.Invoke((Action)(() =>
          {
            result = JsonConvert.DeserializeObject<WxKeFuGetRequest>(json);
          }));
          WxKeFuGetRequest RequestObj = (WxKeFuGetRequest)result;
          // A JSON literal null yields a null request and ends the call.
          if (RequestObj == null)
            return;
        }
        catch (Exception ex)
        {
          // This alert is raised directly from the pool thread, not through Invoke.
          XtraAlert.OnShow(this.parentForm  , "{=uVd3hHjQ}" + ex.ToString(), "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath, "");
        }
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void wxKeFuDel(string json)
    {
      Task.Run(() =>
      {
        if (string.IsNullOrEmpty(json))
          return;
        object result = null;

        try
        {
          // Untyped DeserializeObject yields a JObject for an object, a JArray for an array, or a
          // plain value for a primitive; failures go to the alert.
          result = JsonConvert.DeserializeObject(json);
        }
        catch (Exception ex)
        {
          XtraAlert.OnShow(this.parentForm, "{=0YdnU8Qg}" + ex.ToString(), "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
        }
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void wxKeFuBind(string json)
    {
      Task.Run(() =>
      {
        object result = null;

        if (string.IsNullOrEmpty(json))
          return;
        // LoadingBlock is started and its returned value discarded, so the request below goes
        // ahead without waiting for it.
        _ = this.parentForm.CurrentBrowser.LoadingBlock("{=nTxirJaj}");

        try
        {
          result = JsonConvert.DeserializeObject(json);
        }
        catch (Exception ex)
        {
          XtraAlert.OnShow(this.parentForm, "{=OSAFgOXg}" + ex.ToString(), "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          // Returning here keeps a request from being sent when the payload could not be parsed.
          return;
        }

        ClientSocket clientSocket = MainForm.GetClientSocket();
        // JObject.FromObject needs result to serialize to a JSON object; an array or primitive
        // payload throws ArgumentException. The "AddKeFuTuiagent" string is passed as the command
        // value alongside the payload. The success and error callbacks each hop back to the UI
        // thread before logging and alerting.
        SendRequestWithJValue(clientSocket, JValue.CreateString("AddKeFuTuiagent"), JObject.FromObject(result), 128, (Action<object>)(response =>
        {
          this.parentForm.Invoke((Action)(() =>
          {
            // The raw response is logged and then shown as-is after the prefix text.
            XDebug.WriteLine(AppDebug.DebugLevel.Notify, "{=39F4n8LUj}" + response);
            XtraAlert.OnShow(this.parentForm,"{=i78KDjFK}" +response, "{=tA0gEcBR}", Properties.Settings.Default.VivaldiPath);
          }));
        }), (Action<Exception>)(ex =>
        {
          this.parentForm.Invoke((Action)(() =>
          {
            XDebug.WriteLine(AppDebug.DebugLevel.Warning, "{=YVlVhU0L}" + ex.ToString());
            XtraAlert.OnShow(this.parentForm, "{=UzdBsLbO}" + ex.ToString(), "{=tA0gEcBR}", Properties.Settings.Default.VivaldiPath);
          }));
        }));
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void wxKeFuBindSecret(string json)
    {
      Task.Run(() =>
      {
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void wxKeFuThirdAuth(string callback)
    {
      Task.Run(() =>
      {
        // The request carries an empty JObject, so only the "UpdateSecretStatus" command itself is
        // sent. The success callback expects the reply as a JSON string.
        SendRequestWithJValue(MainForm.GetClientSocket(), JValue.CreateString("UpdateSecretStatus"), new JObject(), 128, (Action<object>)(result =>
        {
          XDebug.WriteLine(AppDebug.DebugLevel.Notify, "{=Nv3GMSTT}" + result);
          // The cast requires result to be a string; any other type throws InvalidCastException
          // inside this callback.
          WxKeFuThirdAuthResponse WxKeFuThirdAuthResponseRe = JsonConvert.DeserializeObject<WxKeFuThirdAuthResponse>((string)result);
          if (WxKeFuThirdAuthResponseRe == null)
          {
            XtraAlert.OnShow(this.parentForm, "{=7r3m68HL}",  "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
            return;
          }
          // ret is compared as a string, so only exactly "0" counts as success; any other value,
          // including null, shows the server's errmsg.
          if (WxKeFuThirdAuthResponseRe.ret != "0")
          {
            XtraAlert.OnShow(this.parentForm, WxKeFuThirdAuthResponseRe.errmsg,  "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
            return;
          }
          // The appended boolean is always True at this point, since the null case returned above.
          XtraAlert.OnShow(this.parentForm, "{=DoIoqE1S}" + (WxKeFuThirdAuthResponseRe != null), "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          // callback is appended to TargetURL verbatim, so it must already be a complete
          // expression such as "refresh()". Only a successful reply runs it.
          WebBrowserExtensions.ExecuteScriptAsync(this.parentForm.CurrentBrowser, this.parentForm.TargetURL + callback);
        }), (Action<Exception>)(ex =>
        {
          this.parentForm.Invoke((Action)(() =>
          {
            XDebug.WriteLine(AppDebug.DebugLevel.Warning, "{=MVXNgzFA}" + ex.ToString());
            XtraAlert.OnShow(this.parentForm, "{=xdsSsXYK}"+ex.ToString(),"{=tA0gEcBR}", Properties.Settings.Default.VivaldiPath);
          }));
        }));
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void wxKeFuAsycCustom(string callback, string json)
    {
      Task.Run(() =>
      {
        if (string.IsNullOrEmpty(json))
        {
          return;
        }
        object result = null;

        try
        {
          // Parsing into the typed request happens on the UI thread; Invoke rethrows a failure
          // here so the catch can report it.
          this.parentForm.Invoke((Action)(() =>
          {
            result = JsonConvert.DeserializeObject<WxKeFuAsycCustomRequest>(json);
          }));
        }
        catch (Exception ex)
        {
          XtraAlert.OnShow(this.parentForm, "{=jJcaucyU}",  "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          // Returning keeps a failed parse from reaching the socket request.
          return;
        }
        // FromObject turns the typed request's serialized members into the payload. It is sent
        // under the same "AddKeFuTuiagent" command that wxKeFuBind uses.
        SendRequestWithJValue(MainForm.GetClientSocket(), JValue.CreateString("AddKeFuTuiagent"), JObject.FromObject(result), 128, (Action<object>)(response =>
        {
          XDebug.WriteLine(AppDebug.DebugLevel.Notify, "{=39F4n8LUj}" + response);
          // The response text is shown without a prefix, and the page callback runs after the
          // alert call.
          XtraAlert.OnShow(this.parentForm, response.ToString(),"{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          WebBrowserExtensions.ExecuteScriptAsync(this.parentForm.CurrentBrowser, this.parentForm.TargetURL + callback);
        }), (Action<Exception>)(ex =>
        {
          this.parentForm.Invoke((Action)(() =>
          {
            XDebug.WriteLine(AppDebug.DebugLevel.Warning, "{=YVlVhU0L}" + ex.ToString());
            XtraAlert.OnShow(this.parentForm, "{=UzdBsLbO}" + ex.ToString(),  "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          }));
        }));
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void wxKeFuGetCustom(string callback, string json)
    {
      Task.Run(() =>
      {
        if (string.IsNullOrEmpty(json))
        {
          return;
        }
        object result = null;

        try
        {
          this.parentForm.Invoke((Action)(() =>
          {
            // Same flow as wxKeFuAsycCustom, but the text is read into a WxKeFuGetCustomRequest.
            result = JsonConvert.DeserializeObject<WxKeFuGetCustomRequest>(json);
          }));
        }
        catch (Exception ex)
        {
          XtraAlert.OnShow(this.parentForm, "{=jJcaucyU}" + ex.ToString(),  "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          return;
        }
        // The typed payload is sent under the "updateKefuId" command, and a successful reply runs
        // the page callback after the alert.
        SendRequestWithJValue(MainForm.GetClientSocket(), JValue.CreateString("updateKefuId"), JObject.FromObject(result), 128, (Action<object>)(response =>
        {
          XDebug.WriteLine(AppDebug.DebugLevel.Notify, "{=39F4n8LUj}" + response);
          XtraAlert.OnShow(this.parentForm,"{=8Ku47JNa}"+ response,"{=tA0gEcBR}", Properties.Settings.Default.VivaldiPath);
          WebBrowserExtensions.ExecuteScriptAsync(this.parentForm.CurrentBrowser, this.parentForm.TargetURL + callback);
        }), (Action<Exception>)(ex =>
        {
          this.parentForm.Invoke((Action)(() =>
          {
            XDebug.WriteLine(AppDebug.DebugLevel.Warning, "{=YVlVhU0L}" + ex.ToString());
            XtraAlert.OnShow(this.parentForm, "{=UzdBsLbO}" + ex.ToString(),  "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          }));
        }));
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void wxKeFuAddCustom(string callback, string json)
    {
      Task.Run(() =>
      {
        // Unlike wxKeFuGetCustom, there is no empty-input check before parsing here.
        object result = null;

        try
        {
          this.parentForm.Invoke((Action)(() =>
          {
            // The parse is untyped, so the payload shape passes through unchanged; it must be a
            // JSON object for JObject.FromObject below.
            result = JsonConvert.DeserializeObject(json);
          }));
        }
        catch (Exception ex)
        {
          XtraAlert.OnShow(this.parentForm, "{=jJcaucyU}" + ex.ToString(), "{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          return;
        }

        // Sent under the "AddKfAcountTemp" command; reply and error handling mirror
        // wxKeFuGetCustom.
        SendRequestWithJValue(MainForm.GetClientSocket(), JValue.CreateString("AddKfAcountTemp"), JObject.FromObject(result), 128, (Action<object>)(response =>
        {
          XDebug.WriteLine(AppDebug.DebugLevel.Notify, "{=39F4n8LUj}" + response);
          XtraAlert.OnShow(this.parentForm, "{=mke4binA}"+response,"{=tA0gEcBR}", Properties.Settings.Default.VivaldiPath);
          WebBrowserExtensions.ExecuteScriptAsync(this.parentForm.CurrentBrowser, this.parentForm.TargetURL + callback);
        }), (Action<Exception>)(ex =>
        {
          this.parentForm.Invoke((Action)(() =>
          {
            XDebug.WriteLine(AppDebug.DebugLevel.Warning, "{=YVlVhU0L}" + ex.ToString());
            XtraAlert.OnShow(this.parentForm, "{=UzdBsLbO}"+ex.ToString(),"{=tA0gEcBR}",Properties.Settings.Default.VivaldiPath);
          }));
        }));
      });
    }
  }
}
