/*
 * Five steps with explicit values 0 to 4; Recovery is the default.
 */
namespace Module.Base.Enums
{
    public enum GuideEnum
    {
        Recovery=0,
        Wipe=1,
        Wipe2=2,
        Download=3,
        Frp=4
    }
}
