// Stands in for SqlSugar's DbType: only SQLite is handed on (to System.Data.SQLite).
namespace SqlSugar
{
    public enum DbType
    {
        Sqlite
    }
}
