// Stands in for SqlSugar's ConnectionConfig: the settings a client is made with.
namespace SqlSugar
{
    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }

        public DbType DbType { get; set; }

        /// <summary>
        /// True closes the connection after each command; false keeps it open until Close.
        /// </summary>
        public bool IsAutoCloseConnection { get; set; }
    }
}
