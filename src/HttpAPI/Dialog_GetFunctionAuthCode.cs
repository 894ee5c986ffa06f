/*
 * Holds an attribute that stores a method's parameter text and description as given, and the
 * constant path and reply key names for the function authorization code request, plus the "appid"
 * key.
 */
using System;

namespace LandaTix.Code.HttpAPI
{
    /// <summary>
    /// 页面可调用方法的说明: its parameters and what it does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MiMethodInfoAttribute : Attribute
    {
        public string Params { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// The properties have private setters, so only this constructor sets them.
        /// </summary>
        public MiMethodInfoAttribute(string param, string description)
        {
            Params = param;
            Description = description;
        }
    }
}

namespace LandaTix.Code.HttpAPI.Settings
{
    /// <summary>
    /// 功能授权码: the endpoint and the reply's keys.
    /// </summary>
    public static class Dialog_GetFunctionAuthCode
    {
        public const string post_url = "/cmdSysSettings/getFunctionAuthCode";
        /// <summary>
        /// These key strings match Config.RetCode and Config.RetData.
        /// </summary>
        public const string s_code = "code";
        public const string s_success = "success";
        public const string s_result = "data";
    }

    public static class MiSetting
    {
        public const string APPID = "appid";
    }
}
