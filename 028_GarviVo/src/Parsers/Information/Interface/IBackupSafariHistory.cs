/*
 * A Safari history query extended with a settable database path.
 */
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IBackupSafariHistory:ISafariHistoryBase
    {
        string databasePath { get; set; }
    }
}
