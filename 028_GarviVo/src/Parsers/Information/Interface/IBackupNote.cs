/*
 * Note queries extended with a settable database path property.
 */
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IBackupNote:INoteBase
    {
        string databasePath { get; set; }
    }
}
