/*
 * Serves the robot keyword and QA event classes, which only supply an action name. Call posts the
 * page's JSON and Upload posts one file as a form, both to ServerURL + "/Api/Robot/" + action.
 * Reply then parses the answer and hands it to the callback. Exceptions are logged with the action
 * name, and then the page gets no answer.
 */
using CefSharp;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 机器人接口: the robot keyword and QA events post the page's param to the server's robot API
    /// and hand its reply to the callback ({"ErrorCode":-1} when the server cannot be reached).
    /// </summary>
    internal static class RobotApi
    {
        public static void Call(string action, string param, IJavascriptCallback callback)
        {
            try
            {
                // An empty or null param posts a null body. Otherwise the JSON is deserialized so
                // HttpModule can serialize it again as the request body.
                object body = string.IsNullOrEmpty(param) ? null : JsonConvert.DeserializeObject(param);
                Reply(HttpModule.HttpPost_WithAuth(Config.ServerURL + "/Api/Robot/" + action, body), callback);
            }
            catch (Exception ex)
            {
                LogHelper.Log("RobotApi -> " + action + " 報錯： " + ex.ToString());
            }
        }

        public static void Upload(string action, string path, IJavascriptCallback callback)
        {
            try
            {
                // The path is sent as the form's only item, marked with IsFile.
                Reply(HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/Api/Robot/" + action, new List<FormItem>() { new FormItem() { Value = path, IsFile = true } }), callback);
            }
            catch (Exception ex)
            {
                LogHelper.Log("RobotApi -> " + action + " 報錯： " + ex.ToString());
            }
        }

        private static void Reply(HttpResult result, IJavascriptCallback callback)
        {
            JObject data = null;
            // Anything but 200 OK, or a body that is not a JSON object, leaves data null and falls
            // back to {"ErrorCode":-1}.
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                data = JsonConvert.DeserializeObject(result.Html) as JObject;
            }
            // The reply is dropped when the callback can no longer be executed.
            if (callback.CanExecute)
            {
                callback.ExecuteAsync((data ?? new JObject { ["ErrorCode"] = -1 }).ToString(Formatting.None));
            }
        }
    }
}
