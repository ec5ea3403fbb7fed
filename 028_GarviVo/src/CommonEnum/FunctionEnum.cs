/*
 * Feature flags, each a distinct power of two from 0x0001 to 0x0400, so several can be combined
 * with bitwise OR and tested with AND. For example, SupportApp OR SupportMedia gives 0x0011, and
 * AND with 0x0010 then tests for media.
 */
namespace GarviVo.CommonEnum
{
    public enum FunctionEnum 
    {
        SupportApp=0x0001,
        SupportFileSystem=0x0002,
        SupportIOS=0x0004,
        SupportZenteVan=0x0008,
        SupportMedia=0x0010,
        SupportWifi=0x0020,
        SupportMultiDevice=0x0040,
        SupportiTunesLib=0x0080,
        SupportStorage=0x0100,
        SupportAth=0x0200,
        NeedRegister=0x0400

        //应用程序:SupportApp
        //文件系统:SupportFileSystem
        //有IOS端备份信息:SupportIOS
        //备份信息部分，加入收藏，书签等，与手机相关联，没有IPOD端操作，只有IOS端操作。
        //有IPOD端备份信息:SupportZenteVan
        //备份信息部分，加入收藏，书签等，与IPOD系统相关联，包括IOS跟IPOD端信息备份
        //支持多媒体:SupportMedia
        //支持WIFI链接:SupportWifi(目前已经基本没有了)
        //支持多个设备链接:SupportMultiDevice(目前已经基本没有了)
        //备份工具:SupportiTunesLib
        //存储空间:SupportStorage
        //ATH音效处理:SupportAth
        //允许使用备份工具:NeedRegister
    }
}
