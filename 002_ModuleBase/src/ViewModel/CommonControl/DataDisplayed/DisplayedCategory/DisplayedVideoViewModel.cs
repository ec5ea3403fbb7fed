/*
 * Video category page whose behavior is entirely inherited from DisplayedCategoryBase.
 */
namespace Module.Base.ViewModel.CommonControl.DataDisplayed.DisplayedCategory
{
    public class DisplayedVideoViewModel : DisplayedCategoryBase
    {
        public DisplayedVideoViewModel()
        {
        }
    }
}
