namespace Service.Export.Model.SocailModel
{
    /// <summary>
    /// Kinds of chat message content; each Remark member is the captioned form of the member before
    /// it.
    /// </summary>
    public enum MsgTypeEnum
    {
        Text,
        Image,
        ImageRemark,
        Video,
        VideoRemark,
        Gif,
        GifRemark,
        Audio,
        Voice,
        System,
        Location,
        RealTimeLocation,
        Contact,
        Contacts,
        File,
        Call,
        VideoCall,
        Document,
        /// <summary>
        /// Shared web link.
        /// </summary>
        Link,//分享链接
        Vote,
        CircleVideo,
        // Kinds the data views tell apart (002's chat preview and attachment opening).
        Missed,
        Rejected,
        Sticker,
        Animation,
        AppShare,
        Map,
        GoogleMap,
        Zip,
        LinxInfo,
        SM,
        StickerPhoto,
        JPMailPhoto,
        LocalGPS,
        GPSWeb,
        // The names the extract module's WhatsApp page uses: a message of no kind, live location
        // sharing and a contact card.
        None,
        SharingLocation = RealTimeLocation,
        VCard = Contact,
        // The names the data manager's WhatsApp backup view uses.
        Unknown = None,
        LocationMessage = Location,
        LiveLocation = RealTimeLocation,
        Poll = Vote,
        // Names the recover module's WhatsApp data page uses.
        文本 = Text,
        Url = Link,
        GPS = Location,
        LiveGPS = RealTimeLocation
    }
}
