/*
 * A call history query that adds a database path and a contact data path.
 */
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IBackupCallHistory:ICallHistoryBase
    {
        string databasePath { get; set; }

        string contactDataPath { get; set; }
    }
}
