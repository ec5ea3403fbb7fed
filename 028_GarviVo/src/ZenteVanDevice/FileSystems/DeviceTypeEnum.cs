/*
 * Device kinds implicitly numbered 0 to 6; unknown is 0, the default value.
 */
namespace GarviVo.ZenteVanDevice.FileSystems
{
    public enum DeviceTypeEnum
    {
        unknown,  
        iPhone,  
        iPhonex,
        zenteVanTouch,
        zenteVan, 
        iPad ,
        Android
    }
}
