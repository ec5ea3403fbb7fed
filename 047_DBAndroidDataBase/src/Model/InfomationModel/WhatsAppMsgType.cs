namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// The kind of a WhatsApp message (the message_type column of an Android message store).
    /// </summary>
    public enum WhatsAppMsgType
    {
        Text = 0,
        Image = 1,
        Audio = 2,
        Video = 3,
        Contact = 4,
        Location = 5,
        System = 7,
        Voip = 8,
        Image1 = 42
    }
}
