/*
 * Lists contact detail kinds with explicit numbers that match the raw codes read back, so no value
 * may be renumbered. Zero is NoSet. The names then run through phone and web kinds, relations and
 * instant-messaging services, ending with Anniversary at 36.
 */
namespace Service.Export.ExportService.Android.DataAnalysis
{
    /// <summary>
    /// ADB返回的通讯录类型
    /// </summary>
    public enum ContactDetailType
    {
        NoSet = 0,
        Home = 1,
        Work = 2,
        Main = 3,
        HomeFax = 4,
        WorkFax = 5,
        Mobile = 6,
        Pager = 7,
        Other = 8,
        HomePage = 9,
        Profile = 10,
        Blog = 11,
        Mother = 12,
        Father = 13,
        Parent = 14,
        Brother = 15,
        Sister = 16,
        Child = 17,
        Friend = 18,
        Spouse = 19,
        Partner = 20,
        Assistant = 21,
        Manager = 22,
        Relative = 23,
        ReferredBy = 24,
        DomesticPartner = 25,
        MSN = 26, 
        Gadugadu = 27, 
        Skype = 28, 
        ICQ = 29, 
        GoogleTalk = 30, 
        Yahoo = 31, 
        QQ = 32, 
        Jabber = 33, 
        AIM = 34, 
        Facebook = 35, 
        Anniversary = 36, 
    }
}
