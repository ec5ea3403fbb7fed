/*
 * Connection kinds: WiredConn is 0, and WirelessConn follows implicitly as 1.
 */
namespace GarviVo.CPod
{
    public enum ConnectType 
    {
        WiredConn=0,  //WiredConn
        WirelessConn //WirelessConn
    }
}
