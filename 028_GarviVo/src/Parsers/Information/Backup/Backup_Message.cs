/*
 * Declares Backup_Message, a class with no members.
 */
using GarviVo.CommonEnum;
using System.Data.SQLite;

namespace GarviVo.Parsers.Information.Backup
{
    public class Backup_Message
    {
    }
}
