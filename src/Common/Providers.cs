namespace LandaTix.Code.Common
{
    /// <summary>
    /// 数据库类型: the ADO.NET provider a <see cref="DapperHelper"/> opens its connection with.
    /// </summary>
    public enum Providers
    {
        /// <summary>
        /// System.Data.SQLite (SQLiteConnection).
        /// </summary>
        SQLite = 0,
        /// <summary>
        /// MySQL / MariaDB (MySqlConnector's MySqlConnection).
        /// </summary>
        MySql = 1,
    }
}
