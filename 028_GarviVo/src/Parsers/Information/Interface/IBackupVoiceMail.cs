/*
 * A voicemail query extended with a settable database path property.
 */
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IBackupVoiceMail:IVoiceMailBase
    {
        string databasePath { get; set; }
    }
}
