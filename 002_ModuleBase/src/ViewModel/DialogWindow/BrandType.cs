/*
 * Three members numbered 0 to 2; Samsung is the default.
 */
namespace Module.Base.ViewModel.DialogWindow
{
    public enum BrandType
    {
        Samsung,
        Xiaomi,
        OPPO
    }
}
