using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    /// <summary>
    /// Unlike the service form, it works from a database path, not an ZenteVan.
    /// </summary>
    public interface IBackupBookmark:IBookmarkBase
    {
        string databasePath { get; set; }
    }
}
