namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// A member of a WhatsApp group chat: its row key and picture.
    /// </summary>
    public class GroupMemberModel
    {
        public long ZPK { get; set; }

        public string HeadImage { get; set; }
    }
}
