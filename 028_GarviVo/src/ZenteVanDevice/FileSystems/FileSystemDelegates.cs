/*
 * A copy-progress callback taking byte counts, and a callback that can set the caller's flag
 * through ref.
 */
namespace GarviVo.ZenteVanDevice.FileSystems
{
    public delegate void FileCopyProgressHandler(long fileLength, long bytesTransferred, int byteCopy);

    public delegate void NeedCreateXMLEventHandler(ref bool RunHelperExe);
}
