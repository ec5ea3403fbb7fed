/*
 * Serves as the shared view model for category pages that mirror a parent DataDisplayedViewModel
 * received as the RootView navigation parameter. OnNavigatedTo takes that parent and subscribes to
 * its item and property notifications. It then copies selection, layout and the scroll command and
 * fills DataItems. OnNavigatedFrom removes both subscriptions. Going back is passed to the parent
 * before the base handling.
 */
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.Module;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Project.Enums.Control;
using Prism.Commands;
using Prism.Regions;

namespace Module.Base.ViewModel.CommonControl.DataDisplayed.DisplayedCategory
{
    public class DisplayedCategoryBase : ModuleBase
    {
        private DataDisplayedViewModel dataDisplayedVM;
        private DataCategoryBase selectedCategory;
        private DataItemBase selectedItem;
        /// <summary>
        /// 110 is only the value before navigation; OnNavigatedTo overwrites both sizes from the
        /// parent.
        /// </summary>
        private double itemWidth = 110.0;
        private double itemHeight = 110.0;
        private bool isShowGridView = true;
        private bool isTwoLevels;
        private DelegateCommand<object> scrollChangedEvent;

        public DataDisplayedViewModel DataDisplayedVM
        {
            get { return dataDisplayedVM; }
            set { SetProperty(ref dataDisplayedVM, value); }
        }

        public DataCategoryBase SelectedCategory
        {
            get { return selectedCategory; }
            set { SetProperty(ref selectedCategory, value); }
        }

        public DataItemBase SelectedItem
        {
            get { return selectedItem; }
            set { SetProperty(ref selectedItem, value); }
        }

        public double ItemWidth
        {
            get { return itemWidth; }
            set { SetProperty(ref itemWidth, value); }
        }

        public double ItemHeight
        {
            get { return itemHeight; }
            set { SetProperty(ref itemHeight, value); }
        }

        public bool IsShowGridView
        {
            get { return isShowGridView; }
            set { SetProperty(ref isShowGridView, value); }
        }

        /// <summary>
        /// Created once in the constructor and never replaced, so bindings to it stay valid while
        /// its contents are rebuilt.
        /// </summary>
        public ObservableCollection<DataItemBase> DataItems { get; private set; }

        public bool IsTwoLevels
        {
            get { return isTwoLevels; }
            set { SetProperty(ref isTwoLevels, value); }
        }
        
        /// <summary>
        /// new hides an inherited ScrollChangedEvent, so code holding a ModuleBase reference sees
        /// the base member, not this one.
        /// </summary>
        public new DelegateCommand<object> ScrollChangedEvent
        {
            get { return scrollChangedEvent; }
            set { SetProperty(ref scrollChangedEvent, value); }
        }

        public DisplayedCategoryBase()
        {
            DataItems = new ObservableCollection<DataItemBase>();
        }
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Expects OnNavigatedTo to have run first. Unsubscribing stops the parent from
            // updating this view model after it leaves, and keeps handlers from piling up on the
            // next visit.
            DataDisplayedVM.DataItemsChangedEvent -= DataDisplayedVM_DataItemsChangedEvent;
            DataDisplayedVM.PropertyChanged -= DataDisplayed_PropertyChanged;
            
            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            DataDisplayedVM = GetNavigateParameterValue<DataDisplayedViewModel>(NavigationParameter.RootView);

            DataDisplayedVM.DataItemsChangedEvent += DataDisplayedVM_DataItemsChangedEvent;
            DataDisplayedVM.PropertyChanged += DataDisplayed_PropertyChanged;

            // These four values are copied once. Afterwards only SelectedItem and IsShowGridView
            // follow the parent, through PropertyChanged.
            SelectedCategory = DataDisplayedVM.SelectedCategory;
            IsShowGridView = DataDisplayedVM.IsShowGridView;
            ItemWidth = DataDisplayedVM.ItemWidth;
            ItemHeight = DataDisplayedVM.ItemHeight;

            ScrollChangedEvent = DataDisplayedVM.ScrollChangedEvent;

            // Called directly so the list holds the parent's items now rather than after the first
            // change event.
            DataDisplayedVM_DataItemsChangedEvent();
        }
        
        private void DataDisplayedVM_DataItemsChangedEvent()
        {
            DataItems.Clear();
            DataItems.AddRange(DataDisplayedVM.DataItems);
        }
        
        private void DataDisplayed_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as literal strings, so renaming them on the parent stops
            // this sync without any error.
            if (e.PropertyName == "SelectedItem")
            {
                SelectedItem = DataDisplayedVM.SelectedItem;
            }
            else if (e.PropertyName == "IsShowGridView")
            {
                IsShowGridView = DataDisplayedVM.IsShowGridView;
            }
        }
        
        public override void OnGoBackEvent()
        {
            DataDisplayedVM.OnGoBackEvent();
            base.OnGoBackEvent();
        }
    }
}
