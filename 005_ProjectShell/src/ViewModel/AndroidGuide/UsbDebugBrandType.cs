/*
 * Lists the three brands named for USB debugging in the Android guide.
 */
namespace Project.Shell.ViewModel.AndroidGuide
{
    using Prism.Commands;
    using Prism.Events;
    using Project.Events;

    public enum UsbDebugBrandType
    {
        SAMSUNG,
        HUAWEI,
        SONY
    }
}
