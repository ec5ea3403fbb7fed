/*
 * Backup kinds with gaps at 1 to 3. NoAPP aliases ALL as 0, and SingleAPP aliases WhatsApp as 4.
 */
namespace GarviVo.Parsers.Backup
{
    public enum BackupTypeEnum
    {
        ALL = 0,
        WhatsApp=4,
        /// <summary>
        /// LINE备份
        /// </summary>
        LINE=5,
        Kik = 6,
        Viber=7,
        NoAPP = ALL,
        SingleAPP = WhatsApp
    }
}
