namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// The kind of a LINE message (its content type).
    /// </summary>
    public enum LineMsgType
    {
        Text = 0,
        Picture = 1,
        Audio = 3,
        Sticker = 7
    }
}
