/*
 * Plain data holder for one app entry: its key, name, item name, location path, version and file
 * length, with no behaviour of its own.
 */
namespace GarviVo.Parsers.Application
{
    public class AppModel
    {
        public string AppKey
        {
            get;
            set;
        }

        public string AppName
        {
            get;
            set;
        }

        public string ItemName
        {
            get;
            set;
        }

        public string LocationPath
        {
            get;
            set;
        }

        public string AppVersion { get; set; }

        public long FileLength { get; set; }
    }
}
