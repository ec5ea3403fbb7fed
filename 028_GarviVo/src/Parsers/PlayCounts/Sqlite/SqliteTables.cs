/*
 * Base type that holds the device object and the SQLite connection fields that the device-specific
 * readers fill in and query.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace GarviVo.Parsers.PlayCounts.Sqlite
{
    /// <summary>
    /// Wrapper class for operating sqlite database on Zentevan.
    /// </summary>
    public class SqliteTables
    {
        protected ZenteVan _zenteVan;
        protected SQLiteConnection _dynamicConnection;
        protected SQLiteConnection _mediaLibraryConnection;
        protected SQLiteCommand _selectCommand;

        public SqliteTables(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
        }
        /// <summary>
        /// The base gives null, so a caller must handle null unless it uses a subclass such as
        /// IOSSqlite or IOS5Sqlite.
        /// </summary>
        public virtual List<Entry> GetPlayCoutsAndRating()
        {
            return null;
        }
    }
}
