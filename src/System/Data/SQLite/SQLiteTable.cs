/*
 * Pairs a table name with a new column list, which each constructor creates.
 */
namespace System.Data.SQLite
{
	public class SQLiteTable
	{
		public string TableName;
		public SQLiteColumnList Columns;

		public SQLiteTable()
		{
			TableName = "";
			Columns = new SQLiteColumnList();
		}

		public SQLiteTable(string name)
		{
			// The name is stored exactly as passed, so a null argument leaves it null.
			TableName = name;
			Columns = new SQLiteColumnList();
		}
	}
}
