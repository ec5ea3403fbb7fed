/*
 * Names a message's delivery states from UnSend to IsRead, then None.
 */
namespace Service.Export.Model.SocailModel
{
    public enum MsgStatus
    {
        UnSend,
        IsSend,
        IsDelivered,
        IsRead,
        None,
    }
}
