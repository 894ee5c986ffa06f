/*
 * Column type codes declared in the System.Data.SQLite namespace; Text=0 is the default.
 */
namespace System.Data.SQLite
{
    public enum ColType
    {
        Text = 0,
        DateTime = 1,
        Integer = 2,
        Decimal = 3,
        BLOB = 4,
        Nvarchar = 5,
    }
}
