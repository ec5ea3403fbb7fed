using System.Linq;
using System.Text;
using System.IO;
using Core.AndroidSupport;
namespace calriVio.Service.WhatsApp
{
    public class WhatsAppBackupNameConfig
    {
        public const string ABFileName = "whatsapp.ab";
        public const string APKNameOnPC = "whatsapp.apk";
        public const string PackageName = "com.whatsapp";//android package name 

        //restore a preparation from restoring  the temp folder name by making a file
        public const string RestoreSaveFolderName = "WhatsAppRestore";

        // restore preparation from restoring apk file to pc
        public const string RestoreTARFileName = "WhatsAppRestore.tar";
        public const string RestoreABFileName = "WhatsAppRestore.ab";

        /// <summary>
        /// 按照备份路径和数据库类型得到数据库的全路径, 数据库的位置在apk包的内, 相对来说更为稳定
        /// </summary>
        /// <param name="backupSavePath">备份出文件放置在PC上的位置.在whatsApp的service中, 它自行使用了不同的路径. 如果是android系统, 
        /// 那么backuppath将固定为user文件夹下</param>
        /// <param name="dataBaseType">数据库类型</param>
        /// <returns></returns>
        public static string GetDataBaseFullPath(string backupSavePath , WhatsAppDataBaseType dataBaseType) {
            // A null or empty backup path yields an empty string rather than a rooted path, so
            // callers must check for empty before use.
            if (string.IsNullOrEmpty(backupSavePath))
                return string.Empty;
            StringBuilder path = new StringBuilder();
            path.Append(backupSavePath + @"\");
            path.Append("WhatsApp" + @"\");
            path.Append("Databases" + @"\");

            // Message (also named DbAccount: the message store a merge writes, which the restore
            // sends) and Contact databases sit one level deeper under "db"; Account is a
            // preferences XML directly under Databases. Any other type returns empty.
            switch (dataBaseType) {
                case WhatsAppDataBaseType.Message:
                case WhatsAppDataBaseType.DbAccount:
                    path.Append("db" + @"\");
                    path.Append("msgstore.db");
                    break;
                case WhatsAppDataBaseType.Contact:
                    path.Append("db" + @"\");
                    path.Append("wa.db");
                    break;
                case WhatsAppDataBaseType.Account:
                    path.Append("com.whatsapp_preferences_light.xml");
                    break;
                default:
                    return string.Empty;
            }
            return path.ToString();
        }

        public static string GetChatIconSavePath(string backupSavePath)
        {
            // Example: "C:\bk" gives "C:\bk\apps\com.whatsapp\f\Avatars".
            return Path.Combine(backupSavePath , "apps" , PackageName , "f" , "Avatars" );
        }

        public static string GetApkPath(string backupSavePath) {
            return Path.Combine(backupSavePath, APKNameOnPC);
        }
    }

}
