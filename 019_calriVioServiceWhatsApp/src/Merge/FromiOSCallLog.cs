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
            // The path is treated as a backup root, with or without a trailing backslash,
            // and the fixed file key is appended.
            iOSWhatsAppCallDb = new iOSWhatsAppCallDb(Path.Combine(_BackupPath, "1b\\1b432994e958845fffe8e2f190f26d1511534088"));
        }
        public List<WACall> GetWACalls()
        {
            return iOSWhatsAppCallDb.GetWACalls();
        }
    }
}
