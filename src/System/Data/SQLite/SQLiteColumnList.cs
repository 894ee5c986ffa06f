using System.Collections.Generic;

namespace System.Data.SQLite
{
	/// <summary>
	/// The columns of a <see cref="SQLiteTable"/>, in table order.
	/// </summary>
	public class SQLiteColumnList : List<SQLiteColumn>
	{
	}
}
