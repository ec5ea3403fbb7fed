/*
 * A contact query that adds settable paths for the database and the image data.
 */
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IBackupContact:IContactBase
    {
        string databasePath { get; set; }
        string ImageDataPath { get; set; }
    }
}
