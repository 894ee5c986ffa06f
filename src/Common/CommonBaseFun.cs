using System.Data;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class CommonBaseFun
    {
        /// <summary>
        /// 服务器是否可达: the server answers its address lookup.
        /// </summary>
        public static bool Base_CheckServerNetwork()
        {
            HttpResult result = HttpModule.HttpGet(Config.ServerURL + "/ds/query?accountid=" + Config.AccountID);
            return result.StatusCode == System.Net.HttpStatusCode.OK;
        }
    }

    /// <summary>
    /// 聊天加密密钥: they would live in the local database, which does not open here (its key is a
    /// hidden string, README): the table comes back empty, with its ClientKey column.
    /// </summary>
    public static class ChatResourcesModule
    {
        public static DataTable GetChatSecretKey_FromSetting(string userNo, string saveWay, ref string chatKey)
        {
            DataTable table = new DataTable();
            table.Columns.Add("ClientKey");
            return table;
        }
    }
}
