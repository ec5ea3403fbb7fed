/*
 * Variant of the books page that adds nothing to DisplayedBooksViewModel.
 */
namespace Module.Base.ViewModel.CommonControl.DataDisplayed.DisplayedCategory
{
    public class DisplayedDataBooksViewModel : DisplayedBooksViewModel
    {
        public DisplayedDataBooksViewModel()
        {
        }
    }
}
