/*
 * Known device brands; MORE is the zero value and the default in ConnectErrorModel, so an unset
 * brand reads as MORE.
 */
namespace Project.AndroidData.Enums
{
    public enum BrandType
    {
        MORE,
        SAMSUNG,
        HUAWEI,
        XIAOMI,
        OPPO,
        MOTOROLA,
        LG,
        ONEPLUS,
        VIVO,
        GOOGLE,
        SONY,
        LENOVO,
        ASUS,
        HTC,
        MEIZU,
    }
}
