using System.Collections.Generic;
using System.Linq;
using calriVio.Service.WhatsApp.Merge;
using Project.DB.WhatsApp.Model;
using Service.Export.Model.SocailModel;

namespace Service.Google.Service
{
    /// <summary>
    /// Reads the WhatsApp chats and calls of a backup on this computer for display and export.
    /// </summary>
    public class QueryGoogle
    {
        public static QueryGoogle Instance { get; } = new QueryGoogle();

        /// <summary>
        /// A downloaded Google backup, once its databases are decrypted into WhatsApp/Databases/db.
        /// </summary>
        public SocialDetailModel GetSocialDetail(string socialGBackupPath)
        {
            return GetAndroidSocialDetail(socialGBackupPath);
        }

        /// <summary>
        /// A WhatsApp backup taken from an Android phone.
        /// </summary>
        public SocialDetailModel GetAndroidSocialDetail(string androidPath)
        {
            var reader = new FromAndroid2022(androidPath);
            var detail = new SocialDetailModel();
            detail.ChatCollection = (reader.GetWAChats() ?? new List<WAChat>()).Select(chat => new SocialChatModel(chat)).ToList();
            detail.CreateCallGroup((reader.GetWACalls() ?? new List<WACall>()).Select(call => new SocialCallModel(call)).ToList());
            return detail;
        }
    }
}
