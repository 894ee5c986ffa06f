using System.Collections.Generic;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 快捷回复数据: the replies and their groups, as the page's fast-reply list reads them.
        /// </summary>
        private JObject ParseFastreplyData(List<FastreplyItem> list)
        {
            JObject data = new JObject();
            data["data"] = list.ToJson();
            data["group"] = FastReplyCacheManager.GetFastreplyGroupList().ToJson();
            return data;
        }

        /// <summary>
        /// 绑定窗体: the page that says it is ready gets the logged-in operator.
        /// </summary>
        private void BindFrm()
        {
            parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript(MessageJsHelper.CreateBindFrm(Jsonify(Config.OperatorInfo))));
        }
    }
}
