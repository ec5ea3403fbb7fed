using Project.AndroidData.Connect;
using Project.Enums.Data;
using Service.Export.Model.SocailModel;
using System.Collections.Generic;

namespace Module.Recover.Model.WhatsApp
{
    /// <summary>
    /// WhatsApp recovery: where the phone's WhatsApp data was copied, what was read from it, what
    /// was chosen, and the phone it goes back to.
    /// </summary>
    public class WhatsAppRecoveryParameter
    {
        public string BackupPath { get; set; }

        public bool IsNeedReadData { get; set; }

        public SocialDetailModel socialDetailModel { get; set; }

        public Dictionary<DataCategory, List<object>> TransferData { get; set; }

        public AdbDevice _currentDevice { get; set; }
    }
}
