/*
 * Sets up a tip or confirmation dialog from an optional "Brand" parameter. DialogOpened picks the
 * title, tip, picture and main button text from resources. It also decides whether the secondary
 * "how to debug" button is shown and stores the page address that ViewWebCommand opens later.
 * YesCommand closes the dialog with a true result.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Media;
using Utilities.TWeb;

namespace Module.Base.ViewModel.DialogWindow
{
    public class AppTipConfirmationViewModel : DialogWindowBase
    {
        #region private

        private string _title;
        private string _tip;
        private string _buttonContent;
        private string _fontBtnContent;
        private bool _fontBtnVisbility;
        private ImageSource _photoTip;
        /// <summary>
        /// Page address for ViewWebCommand. It is set only when a brand is given; without one it
        /// keeps its earlier value, which is null for a fresh instance.
        /// </summary>
        private string _url;

        #endregion

        #region public properties

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string Tip
        {
            get { return _tip; }
            set { SetProperty(ref _tip, value); }
        }

        public string ButtonContent
        {
            get { return _buttonContent; }
            set { SetProperty(ref _buttonContent, value); }
        }

        public string FontBtnContent
        {
            get { return _fontBtnContent; }
            set { SetProperty(ref _fontBtnContent, value); }
        }

        public bool FontBtnVisbility
        {
            get { return _fontBtnVisbility; }
            set { SetProperty(ref _fontBtnVisbility, value); }
        }

        public ImageSource PhotoTip
        {
            get { return _photoTip; }
            set { SetProperty(ref _photoTip, value); }
        }

        #endregion

        #region Command

        public DelegateCommand YesCommand { get; set; }

        public DelegateCommand ViewWebCommand { get; set; }

        #endregion

        public AppTipConfirmationViewModel()
        {
            YesCommand = new DelegateCommand(YesCommandExcute);
            ViewWebCommand = new DelegateCommand(ViewWebCommandExcute);
        }

        /// <summary>
        /// Opens whatever _url holds at click time.
        /// </summary>
        private void ViewWebCommandExcute()
        {
            WebTool.OpenWebPage(_url);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            // The null-conditional makes a null parameter set behave like a missing brand.
            var brand = parameters?.GetValue<string>("Brand");
            // No brand means the delete-apps variant: the secondary button is hidden and no page
            // address is set.
            if (brand == null)
            {
                Title = GetResourceValue("Delete_Apps_Title");
                Tip = GetResourceValue("Delete_Apps_Tip");
                PhotoTip = GetImageSourceValue("IMG_App_Delete");
                ButtonContent = GetResourceValue("Btn_I_Konw");
                FontBtnVisbility = false;
                return;
            }

            // The comparison is exact and case-sensitive. Only this lowercase value takes the
            // brand-specific resources and the "Btn_Closed" text; any other spelling falls to the
            // general branch.
            if (brand == "huawei")
            {
                Title = GetResourceValue("Transfer_Install_App_Title_Huawei");
                Tip = GetResourceValue("Transfer_Install_App_Tip_Huawei");
                PhotoTip = GetImageSourceValue("IMG_App_Vie_Huawei");
                ButtonContent = GetResourceValue("Btn_Closed");
            }
            else
            {
                Title = GetResourceValue("Transfer_Install_App_Title");
                Tip = GetResourceValue("Transfer_Install_App_Tip");
                PhotoTip = GetImageSourceValue("IMG_App_Vie");
                ButtonContent = GetResourceValue("Btn_Opend");
            }

            FontBtnContent = GetResourceValue("FontBtn_HowToDebug");
            FontBtnVisbility = true;

            // "more" maps to the brand selection page. Any other brand is appended to a base
            // address: for example, brand "abc" gives the URL_CombinBrandBase resource followed by
            // "abc".
            if (brand == "more")
            {
                _url = GetResourceValue("URL_SelectBrand");
            }
            else
            {
                _url = GetResourceValue("URL_CombinBrandBase") + brand;
            }
        }

        private void YesCommandExcute()
        {
            this.CloseDialog(true);
        }
    }
}
