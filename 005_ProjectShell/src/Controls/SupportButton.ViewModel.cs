/*
 * Lists the size states a support button can take: normal, or grown or shrunk in width, height or
 * both.
 */
namespace Project.Shell.Controls
{
    public enum ButtonStatus
    {
        Normal,
        Expand,
        ExpandWidth,
        ExpandHeight,
        Narrow,
        NarrowWidth,
        NarrowHeight,
        MediumHeight
    }
}
