/*
 * Plain data holder for one app to sync. Identifier, name and version go into the sync and icon
 * plists, and AppCachePath supplies the files copied to the device.
 */
namespace GarviVo.Parsers.Application
{
    public class AppSyncModel
    {
        public string Identifier
        {
            get;
            set;
        }

        public string AppName
        {
            get;
            set;
        }

        public string AppVersion
        {
            get;
            set;
        }

        public string AppFilePath
        {
            get;
            set;
        }

        public string AppCachePath
        {
            get;
            set;
        }
    }
}
