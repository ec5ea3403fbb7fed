/*
 * Dialog view model that exposes bindable captions for a left and a right button, plus one command
 * per button. The captions raise change notification through SetProperty.
 */
using Module.Base.Model;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;

namespace Module.Base.Activity.ViewModel
{
    public class ItemCountLimitViewModel : DialogWindowBase
    {

        string leftButtonContent;
        string rightButtonCotent;
        public string LeftButtonContent { get => leftButtonContent; set => SetProperty(ref leftButtonContent, value); }
        /// <summary>
        /// Bindings must use the property name exactly as it is spelled here, RightButtonCotent.
        /// </summary>
        public string RightButtonCotent { get => rightButtonCotent; set => SetProperty(ref rightButtonCotent, value); }

        public DelegateCommand LeftButtonCommand { get; set; }
        public DelegateCommand RightButtonCommand { get; set; }
        public ItemCountLimitViewModel()
        {
            LeftButtonCommand = new DelegateCommand(OnLeftClick);
            RightButtonCommand = new DelegateCommand(OnRightClick);
        }

        private void OnRightClick()
        {
            
        }

        private void OnLeftClick()
        {
            
        }
    }
}
