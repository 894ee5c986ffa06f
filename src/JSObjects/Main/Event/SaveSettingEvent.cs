/*
 * Saves settings sent by the page as a JSON array of {name, value} items. Each named item updates
 * the in-memory Config.LocalSettings at once and is stamped with the current operator. The whole
 * list is then written through LocalSettingData.AddLocalSetting. The callback gets {code: 0,
 * count} on success or {code: 1} after a logged failure.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Code.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 保存应用程序配置: the page's [{name, value}] list goes into Config.LocalSettings for this run and
    /// to the local database.
    /// </summary>
    public class SaveSettingEvent
    {
        public void execute(string jsarray, IJavascriptCallback callback)
        {
            var result = new JObject();
            try
            {
                // A JSON "null" yields no list. It is treated as an empty one, so count comes back
                // as 0.
                List<LocalSettingItem> list = JsonConvert.DeserializeObject<List<LocalSettingItem>>(jsarray) ?? new List<LocalSettingItem>();
                if (Config.LocalSettings == null) Config.LocalSettings = new Dictionary<string, string>();
                foreach (LocalSettingItem item in list)
                {
                    // Items without a name are kept out of Config.LocalSettings and get no op.
                    // They still stay in the list passed to AddLocalSetting and are counted.
                    if (string.IsNullOrEmpty(item.name)) continue;
                    item.op = Config.OperatorID;
                    // The indexer overwrites an existing key, so when two items share a name the
                    // later value wins in memory.
                    Config.LocalSettings[item.name] = item.value;
                }
                new LocalSettingData().AddLocalSetting(list);
                result.Add("code", 0);
                result.Add("count", list.Count);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveSettingEvent -> execute 報錯： " + ex.ToString());
                // If the failure came after some items were applied, those Config.LocalSettings
                // changes stay in place even though code 1 is reported.
                result["code"] = 1;
            }
            if (callback.CanExecute) callback.ExecuteAsync(result.ToString(Formatting.None));
        }
    }
}
