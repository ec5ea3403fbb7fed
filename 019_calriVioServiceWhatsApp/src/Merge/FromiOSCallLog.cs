using Project.DB.WhatsApp;
using Project.DB.WhatsApp.Model;
using System.Collections.Generic;
using System.IO;

namespace calriVio.Service.WhatsApp.Merge
{
    public class FromiOSCallLog
    {
        iOSWhatsAppCallDb iOSWhatsAppCallDb;
        string _BackupPath;
        public FromiOSCallLog(string backupPath)
        {
            _BackupPath = backupPath;
            // A path ending in a backslash is used as the database file path unchanged; any other
            // value is treated as a backup root and the fixed file key is appended.
            iOSWhatsAppCallDb = new iOSWhatsAppCallDb(Path.Combine( _BackupPath.EndsWith("\\") ? _BackupPath : (_BackupPath + "\\1b\\1b432994e958845fffe8e2f190f26d1511534088")));
        }
        public List<WACall> GetWACalls()
        {
            return iOSWhatsAppCallDb.GetWACalls();
        }
    }
}
