using System;
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    /// <summary>
    /// 日期选项
    /// </summary>
    public static class JArrayUntils
    {
        /// <summary>
        /// 最近十五天: the dates (yyyy-MM-dd) from fourteen days ago to today, oldest first.
        /// </summary>
        public static JArray GetLastFifteenDays()
        {
            JArray days = new JArray();
            for (int i = 14; i >= 0; i--)
            {
                days.Add(DateTime.Today.AddDays(-i).ToString("yyyy-MM-dd"));
            }
            return days;
        }
    }
}
