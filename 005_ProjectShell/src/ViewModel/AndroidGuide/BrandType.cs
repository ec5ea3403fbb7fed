/*
 * Lists the phone brands the Android guide tells apart, ending with a generic Android entry.
 */
namespace Project.Shell.ViewModel.AndroidGuide
{
    public enum BrandType
    {
        Samsung,
        HuaWei,
        Xiaomi,
        Oppo,
        Motorola,
        LG,
        OnePlus,
        Vivo,
        Google,
        Sony,
        Lenovo,
        Asus,
        HTC,
        Meizu,
        Android
    }
}
