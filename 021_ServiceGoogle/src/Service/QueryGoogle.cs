using System.Collections.Generic;
using System.IO;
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
        /// A downloaded Google backup: its WhatsApp data lies under the "files" folder.
        /// </summary>
        public SocialDetailModel GetSocialDetail(string socialGBackupPath)
        {
            return GetAndroidSocialDetail(Path.Combine(socialGBackupPath, "files"));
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
