using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    public static class JsonFormatUtils
    {
        /// <summary>
        /// 子数组: the items from index start up to (not including) end that the array has.
        /// </summary>
        public static JArray GetSubJArray(JArray array, int start, int end)
        {
            return new JArray(array.Skip(start).Take(end - start));
        }
    }
}
