namespace System.Data.SQLite
{
	/// <summary>
	/// One column of a <see cref="SQLiteTable"/>: its name and type (Text when none is set).
	/// </summary>
	public class SQLiteColumn
	{
		public string ColumnName = "";
		public ColType ColDataType;
	}
}
