namespace System.Data.SQLite
{
	/// <summary>
	/// One column of a <see cref="SQLiteTable"/>: its name.
	/// </summary>
	public class SQLiteColumn
	{
		public string ColumnName = "";
	}
}
