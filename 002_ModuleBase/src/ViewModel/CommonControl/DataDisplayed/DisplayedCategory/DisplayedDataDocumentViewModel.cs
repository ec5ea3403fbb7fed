/*
 * Variant of the document page that adds nothing to DisplayedDocumentViewModel's inherited
 * behavior.
 */
namespace Module.Base.ViewModel.CommonControl.DataDisplayed.DisplayedCategory
{
    public class DisplayedDataDocumentViewModel : DisplayedDocumentViewModel
    {
        public DisplayedDataDocumentViewModel()
        {
        }
    }
}
