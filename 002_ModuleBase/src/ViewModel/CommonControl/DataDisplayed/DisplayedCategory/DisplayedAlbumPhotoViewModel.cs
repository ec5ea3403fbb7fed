/*
 * Album photo page that is marked two-level and titled from the parent's second category name,
 * falling back to the localized photo category label.
 */
using Prism.Regions;

namespace Module.Base.ViewModel.CommonControl.DataDisplayed.DisplayedCategory
{
    public class DisplayedAlbumPhotoViewModel : DisplayedCategoryBase
    {
        private string listName;
        public string ListName
        {
            get { return listName; }
            set { SetProperty(ref listName, value); }
        }

        public DisplayedAlbumPhotoViewModel()
        {
            IsTwoLevels = true;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            
            // Runs after base.OnNavigatedTo, which sets DataDisplayedVM. An empty but non-null
            // name is still used.
            if (DataDisplayedVM.SecondCategoryName != null)
            {
                ListName = DataDisplayedVM.SecondCategoryName;
            }
            else
            {
                ListName = GetResourceValue("Data_Category_Photo");
            }
        }
    }
}
