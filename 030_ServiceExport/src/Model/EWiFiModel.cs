/*
 * Carries one Wi-Fi network name and its password for export.
 */
namespace Service.Export.Model
{
    public class EWiFiModel : EModelBase
    {
        public string WifiName { get; set; }
        public string Password { get; set; }
    }
}
