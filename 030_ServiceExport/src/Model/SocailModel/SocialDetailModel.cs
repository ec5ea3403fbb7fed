/*
 * Holds the chat and call lists for one app's export and builds the call groups from a flat list
 * of calls.
 */
using Service.Export.Model.SocailModel;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Utilities.WPF.Photo;

namespace Service.Export.Model.SocailModel
{
    public class SocialDetailModel
    {
        public List<SocialChatModel> ChatCollection { get; set; } = new List<SocialChatModel>();
        public List<SocialCallGroupModel> CallCollection { get; set; } = new List<SocialCallGroupModel>();


        public void CreateCallGroup(List<SocialCallModel> callModels)
        {
            // Replaces any earlier groups. Calls are grouped by ContactID in order of first
            // appearance, and each group takes its title and head image from its first call.
            // Example: calls for A, B, A give two groups, with A holding 2 calls.
            CallCollection = new List<SocialCallGroupModel>();
            //任意App类型分组
            foreach (var item in callModels.GroupBy(p => p.ContactID))
            {
                var model = new SocialCallGroupModel()
                {
                    CallCount = item.Count(),
                    CallList = item.ToList(),
                    CallTitle = item.First().FullName,
                };
                if (!string.IsNullOrEmpty(item.First().HeadPath))
                {
                    if (File.Exists(item.First().HeadPath))
                        model.IconBytes = ImageHelper.GetBitmapSourceBytes(item.First().HeadPath);
                }
                CallCollection.Add(model);
            }
        }

    }
}
