/*
 * Drives a two-page dialog of per-brand step images and tip texts for turning on USB debugging,
 * with a rectangle marker that slides under the hovered or selected brand button. OnLoaded must
 * run first: it captures the view and its named elements, and then setting UsbDebugBrandType loads
 * six images and six texts for that brand, keeps the tips panel on its current page and moves the
 * marker. MovePanel animates the panel's left margin between 0 and -720, and Animation_Completed
 * reads the margin back to set IsFirstPage, which in turn sets the page and button flags. isMoving
 * blocks a second slide until the current one completes.
 */
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Project.Shell.View.AndroidGuide;
using Resource.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using Utilities.TWeb;
using Utilities.WPF.UI;

namespace Project.Shell.ViewModel.AndroidGuide
{
    public class OpenUsbDebugViewModel : DialogWindowBase
    {
        /// <summary>
        /// Set in OnLoaded from the event source. Every FindName lookup goes through it, so the
        /// brand setter, MovePanel and Animation_Completed need OnLoaded to have run.
        /// </summary>
        private OpenUsbDebugView _openUsbDebugView;
        /// <summary>
        /// Marker under the brand row. MoveSelectFlag changes only its left margin, and each caller
        /// carries the current top margin over.
        /// </summary>
        private Rectangle SelectFlag;
        /// <summary>
        /// Coordinate frame for TranslatePoint, so a button's X inside this panel becomes the
        /// marker's left margin.
        /// </summary>
        private FrameworkElement DeviceTypePanel;
        /// <summary>
        /// Radio button of the current brand, set by the UsbDebugBrandType setter; MouseLeave
        /// returns the marker to it.
        /// </summary>
        private RadioButton selectRadioButton;

        public DelegateCommand<RoutedEventArgs> LoadedCommand { get; }
        public DelegateCommand SilderBtnCommand { get; }
        public DelegateCommand OtherBrandCommand { get; }
        public DelegateCommand IKnowButtonCommand { get; }
        public DelegateCommand OpenDebugGuideCommand { get; }

        /// <summary>
        /// True from OnSilder until Animation_Completed, so slider clicks made during a slide are
        /// dropped.
        /// </summary>
        private bool isMoving = false;
        private UsbDebugBrandType usbDebugBrandType;
        public OpenUsbDebugViewModel()
        {
            LoadedCommand = new DelegateCommand<RoutedEventArgs>(OnLoaded);
            SilderBtnCommand = new DelegateCommand(OnSilder);
            OtherBrandCommand = new DelegateCommand(OnOtherBrand);
            IKnowButtonCommand = new DelegateCommand(OnIKnow);
        }

        /// <summary>
        /// Returns the marker to the selected brand's button after hovering elsewhere. It does
        /// nothing until a brand has been set, and it skips the animation when the marker's left
        /// margin already equals the button's X.
        /// </summary>
        public void MouseLeave(object sender)
        {
            if (selectRadioButton != null)
            {
                var currLocation = selectRadioButton.TranslatePoint(new Point(), DeviceTypePanel);
                if (currLocation.X != SelectFlag.Margin.Left)
                {
                    var toMargin = new Thickness(currLocation.X, SelectFlag.Margin.Top, 0, 0);
                    MoveSelectFlag(toMargin);
                }
            }
        }

        /// <summary>
        /// Paints the marker with the hover brush and slides it under the hovered element. A sender
        /// that is neither a RadioButton nor a Button leaves the point at (0,0), so the marker goes
        /// to the panel's left edge.
        /// </summary>
        public void MouseEnter(object sender)
        {
            SelectFlag.Fill = ResourceManager.GetBrushValue("Brush_Background_OkButton_Hover");
            Point currLocation = new Point();
            if (sender is RadioButton)
            {
                currLocation = (sender as RadioButton).TranslatePoint(new Point(), DeviceTypePanel);
            }
            else if (sender is Button)
            {
                currLocation = (sender as Button).TranslatePoint(new Point(), DeviceTypePanel);
            }
            var toMargin = new Thickness(currLocation.X, SelectFlag.Margin.Top, 0, 0);
            MoveSelectFlag(toMargin);
        }

        private void OnIKnow()
        {
            CloseDialog(true);
        }
        /// <summary>
        /// Starts a 0.3 s slide to the other page. Passing isSet false makes MovePanel switch pages
        /// rather than stay.
        /// </summary>
        private void OnSilder()
        {
            if (isMoving)
            {
                return;
            }
            isMoving = true;
            MovePanel(0.3, false);
        }
        /// <summary>
        /// Moves the marker under the element named OtherButton and opens the other-brands guide
        /// link. UsbDebugBrandType and selectRadioButton stay unchanged, so a later MouseLeave
        /// slides the marker back to the selected brand.
        /// </summary>
        private void OnOtherBrand()
        {
            var button = _openUsbDebugView.FindName("OtherButton") as FrameworkElement;
            var currLocation = button.TranslatePoint(new Point(), DeviceTypePanel);
            var toMargin = new Thickness(currLocation.X, SelectFlag.Margin.Top, 0, 0);
            MoveSelectFlag(toMargin);
            WebTool.OpenWebPage(GetResourceValue("Connect_Debug_Guide_Other_Link_Value"));
        }
        /// <summary>
        /// Order matters here: the view and its named elements must be captured before IsFirstPage
        /// and the brand are set, because the brand setter calls FindName and MovePanel. Setting
        /// IsFirstPage to true makes the setter's MovePanel(0, true) pin the panel at margin 0.
        /// </summary>
        private void OnLoaded(RoutedEventArgs obj)
        {
            _openUsbDebugView = obj.OriginalSource as OpenUsbDebugView;
            SelectFlag = _openUsbDebugView.FindName("SelectFlag") as Rectangle;
            DeviceTypePanel = _openUsbDebugView.FindName("DeviceTypePanel") as FrameworkElement;
            IsFirstPage = true;
            UsbDebugBrandType = UsbDebugBrandType.SAMSUNG;

            // Builds the title as a clickable text block from resource strings; its command opens
            // the debug guide link.
            var brush = GetResourceObject("Brush_Foreground_Explian") as Brush;
            USBTitle = UITool.CreateClickTextBlock(GetResourceValue("OpenDebugging_top"), brush, GetResourceValue("OpenDebugging_top1"), GetResourceValue("OpenDebugging_top1"), new DelegateCommand(() =>
            {
                WebTool.OpenWebPage(GetResourceValue("Connect_Debug_Guide_Link_Value"));
            }), "StyleFontButton");
        }

        /// <summary>
        /// Loads six step images and six tip texts for the chosen brand and remembers the brand's
        /// radio button. A value that matches no case keeps the previous button and resources but
        /// still stores the new value. The value is stored after the resources are loaded, so
        /// anything notified of the change already sees the matching steps.
        /// </summary>
        public UsbDebugBrandType UsbDebugBrandType
        {
            get { return usbDebugBrandType; }
            set
            {
                switch (value)
                {
                    case UsbDebugBrandType.SAMSUNG:
                        selectRadioButton = _openUsbDebugView.FindName("SamsungRadioButton") as RadioButton;
                        ImageKeyStep1 = ResourceManager.GetImageSourceValue("DebugWindowSanXingStep1");
                        ImageKeyStep2 = ResourceManager.GetImageSourceValue("DebugWindowSanXingStep2");
                        ImageKeyStep3 = ResourceManager.GetImageSourceValue("DebugWindowSanXingStep3");
                        ImageKeyStep4 = ResourceManager.GetImageSourceValue("DebugWindowSanXingStep4");
                        ImageKeyStep5 = ResourceManager.GetImageSourceValue("DebugWindowSanXingStep5");
                        ImageKeyStep6 = ResourceManager.GetImageSourceValue("DebugWindowSanXingStep6");

                        TextKeyStep1 = ResourceManager.GetResourceValue("DebugWindwoTipsSanXing1");
                        TextKeyStep2 = ResourceManager.GetResourceValue("DebugWindwoTipsSanXing2");
                        TextKeyStep3 = ResourceManager.GetResourceValue("DebugWindwoTipsSanXing3");
                        TextKeyStep4 = ResourceManager.GetResourceValue("DebugWindwoTipsSanXing4");
                        TextKeyStep5 = ResourceManager.GetResourceValue("DebugWindwoTipsSanXing5");
                        TextKeyStep6 = ResourceManager.GetResourceValue("DebugWindwoTipsSanXing6");
                        break;
                    case UsbDebugBrandType.SONY:
                        selectRadioButton = _openUsbDebugView.FindName("SonyRadioButton") as RadioButton;
                        ImageKeyStep1 = ResourceManager.GetImageSourceValue("DebugWindowSonyStep1");
                        ImageKeyStep2 = ResourceManager.GetImageSourceValue("DebugWindowSonyStep2");
                        ImageKeyStep3 = ResourceManager.GetImageSourceValue("DebugWindowSonyStep3");
                        ImageKeyStep4 = ResourceManager.GetImageSourceValue("DebugWindowSonyStep4");
                        ImageKeyStep5 = ResourceManager.GetImageSourceValue("DebugWindowSonyStep5");
                        ImageKeyStep6 = ResourceManager.GetImageSourceValue("DebugWindowSonyStep6");

                        TextKeyStep1 = ResourceManager.GetResourceValue("DebugWindwoTipsSony1");
                        TextKeyStep2 = ResourceManager.GetResourceValue("DebugWindwoTipsSony2");
                        TextKeyStep3 = ResourceManager.GetResourceValue("DebugWindwoTipsSony3");
                        TextKeyStep4 = ResourceManager.GetResourceValue("DebugWindwoTipsSony4");
                        TextKeyStep5 = ResourceManager.GetResourceValue("DebugWindwoTipsSony5");
                        TextKeyStep6 = ResourceManager.GetResourceValue("DebugWindwoTipsSony6");
                        break;
                    case UsbDebugBrandType.HUAWEI:
                        selectRadioButton = _openUsbDebugView.FindName("HuaweiRadioButton") as RadioButton;
                        ImageKeyStep1 = ResourceManager.GetImageSourceValue("DebugWindowHuaWeiStep1");
                        ImageKeyStep2 = ResourceManager.GetImageSourceValue("DebugWindowHuaWeiStep2");
                        ImageKeyStep3 = ResourceManager.GetImageSourceValue("DebugWindowHuaWeiStep3");
                        ImageKeyStep4 = ResourceManager.GetImageSourceValue("DebugWindowHuaWeiStep4");
                        ImageKeyStep5 = ResourceManager.GetImageSourceValue("DebugWindowHuaWeiStep5");
                        ImageKeyStep6 = ResourceManager.GetImageSourceValue("DebugWindowHuaWeiStep6");

                        TextKeyStep1 = ResourceManager.GetResourceValue("DebugWindwoTipsHuaWei1");
                        TextKeyStep2 = ResourceManager.GetResourceValue("DebugWindwoTipsHuaWei2");
                        TextKeyStep3 = ResourceManager.GetResourceValue("DebugWindwoTipsHuaWei3");
                        TextKeyStep4 = ResourceManager.GetResourceValue("DebugWindwoTipsHuaWei4");
                        TextKeyStep5 = ResourceManager.GetResourceValue("DebugWindwoTipsHuaWei5");
                        TextKeyStep6 = ResourceManager.GetResourceValue("DebugWindwoTipsHuaWei6");
                        break;
                }
                SetProperty(ref usbDebugBrandType, value);
                // With isSet true and a zero duration, the tips panel snaps to the page it is
                // already on, for example margin 0 when IsFirstPage is true. Its Completed handler
                // also clears isMoving.
                MovePanel(0, true);

                // Skipped while SelectFlag is null. Otherwise the marker takes the hover brush and
                // slides under the new brand's radio button.
                if (SelectFlag != null)
                {
                    SelectFlag.Fill = ResourceManager.GetBrushValue("Brush_Background_OkButton_Hover");
                    var currLocation = selectRadioButton.TranslatePoint(new Point(), DeviceTypePanel);
                    var toMargin = new Thickness(currLocation.X, SelectFlag.Margin.Top, 0, 0);
                    MoveSelectFlag(toMargin);
                }
            }
        }

        /// <summary>
        /// Animates toward the target margin over 0.3 s. HoldEnd keeps the marker there after the
        /// animation ends, and a new call replaces the running animation on the same property.
        /// </summary>
        private void MoveSelectFlag(Thickness moveTo)
        {
            var ta = new ThicknessAnimation(moveTo, TimeSpan.FromSeconds(0.3));
            ta.FillBehavior = FillBehavior.HoldEnd;
            SelectFlag.BeginAnimation(Rectangle.MarginProperty, ta);
        }
        /// <summary>
        /// Picks the panel's target left margin from IsFirstPage and isSet. With isSet false it
        /// switches pages: the first page at 0 goes to -720, and the second page at -720 goes to 0.
        /// With isSet true it keeps the current page. time is the duration in seconds, so 0 jumps
        /// at once.
        /// </summary>
        private void MovePanel(double time, bool isSet = false)
        {
            var MargingAnimation = new ThicknessAnimation();
            if (IsFirstPage)
            {
                MargingAnimation.To = isSet ? new Thickness(0, 0, 0, 0) : new Thickness(-720, 0, 0, 0);
            }
            else
            {
                MargingAnimation.To = isSet ? new Thickness(-720, 0, 0, 0) : new Thickness(0, 0, 0, 0);
            }
            MargingAnimation.FillBehavior = FillBehavior.HoldEnd;
            MargingAnimation.Duration = TimeSpan.FromSeconds(time);
            // Each call builds a new animation, so the handler is attached once per animation and
            // handlers do not pile up on one object.
            MargingAnimation.Completed += Animation_Completed;
            FrameworkElement ele = _openUsbDebugView.FindName("PanelOpenDebugTips") as FrameworkElement;
            ele.BeginAnimation(FrameworkElement.MarginProperty, MargingAnimation);
        }

        /// <summary>
        /// Reads the held animated margin to decide the page: a left margin of -720 gives
        /// IsFirstPage false, and 0 gives true. Clearing isMoving here releases the OnSilder guard.
        /// </summary>
        private void Animation_Completed(object sender, EventArgs e)
        {
            FrameworkElement ele = _openUsbDebugView.FindName("PanelOpenDebugTips") as FrameworkElement;
            IsFirstPage = ele.Margin.Left >= 0;
            isMoving = false;
        }
        private bool isFirstPage;

        /// <summary>
        /// The page flags all follow this one value. On the first page the left button is disabled
        /// and the right one enabled; on the other page it is the reverse, and IsLastPage is always
        /// the inverse.
        /// </summary>
        public bool IsFirstPage
        {
            get { return isFirstPage; }
            set
            {
                SetProperty(ref isFirstPage, value);
                IsLastPage = !value;
                IsLeftButtonEnable = !value;
                IsRightButtonEnable = value;
            }
        }
        private bool isLastPage;
        public bool IsLastPage
        {
            get { return isLastPage; }
            set { SetProperty(ref isLastPage, value); }
        }
        private bool _isLeftButtonEnable = false;
        public bool IsLeftButtonEnable
        {
            get { return _isLeftButtonEnable; }
            set { SetProperty(ref _isLeftButtonEnable, value); }
        }
        private bool _isRightButtonEnable = true;
        public bool IsRightButtonEnable
        {
            get { return _isRightButtonEnable; }
            set { SetProperty(ref _isRightButtonEnable, value); }
        }

        /// <summary>
        /// ImageKeyStep1 to 6 and TextKeyStep1 to 6 hold the resolved images and strings for the
        /// current brand, and the UsbDebugBrandType setter fills them together.
        /// </summary>
        private ImageSource imageKeyStep1;
        public ImageSource ImageKeyStep1
        {
            get { return imageKeyStep1; }
            set { SetProperty(ref imageKeyStep1, value); }
        }

        private ImageSource imageKeyStep2;
        public ImageSource ImageKeyStep2
        {
            get { return imageKeyStep2; }
            set { SetProperty(ref imageKeyStep2, value); }
        }

        private ImageSource imageKeyStep3;
        public ImageSource ImageKeyStep3
        {
            get { return imageKeyStep3; }
            set { SetProperty(ref imageKeyStep3, value); }
        }

        private ImageSource imageKeyStep4;
        public ImageSource ImageKeyStep4
        {
            get { return imageKeyStep4; }
            set { SetProperty(ref imageKeyStep4, value); }
        }

        private ImageSource imageKeyStep5;
        public ImageSource ImageKeyStep5
        {
            get { return imageKeyStep5; }
            set { SetProperty(ref imageKeyStep5, value); }
        }

        private ImageSource imageKeyStep6;
        public ImageSource ImageKeyStep6
        {
            get { return imageKeyStep6; }
            set { SetProperty(ref imageKeyStep6, value); }
        }

        private string textKeyStep1;
        public string TextKeyStep1
        {
            get { return textKeyStep1; }
            set { SetProperty(ref textKeyStep1, value); }
        }

        private string textKeyStep2;
        public string TextKeyStep2
        {
            get { return textKeyStep2; }
            set { SetProperty(ref textKeyStep2, value); }
        }

        private string textKeyStep3;
        public string TextKeyStep3
        {
            get { return textKeyStep3; }
            set { SetProperty(ref textKeyStep3, value); }
        }

        private string textKeyStep4;
        public string TextKeyStep4
        {
            get { return textKeyStep4; }
            set { SetProperty(ref textKeyStep4, value); }
        }

        private string textKeyStep5;
        public string TextKeyStep5
        {
            get { return textKeyStep5; }
            set { SetProperty(ref textKeyStep5, value); }
        }

        private string textKeyStep6;
        public string TextKeyStep6
        {
            get { return textKeyStep6; }
            set { SetProperty(ref textKeyStep6, value); }
        }

        /// <summary>
        /// Title element built in OnLoaded and exposed as a FrameworkElement for binding.
        /// </summary>
        private FrameworkElement _USBTitle;
        public FrameworkElement USBTitle
        {
            get { return _USBTitle; }
            set { SetProperty(ref _USBTitle, value); }
        }
    }
}
