/*
 * Drives a dialog that lists device brands with their models and guide steps, and tracks which
 * brand and model the user picked. DialogOpened rebuilds Devices from the BrandType values, wiring
 * each brand's CommandClick to OnClickBrand and each product's CheckChangedEvent to
 * Product_CheckChangedEvent. It also subscribes to device disconnects until DialogClosed. Clicking
 * a brand clears the old brand's checks, selects the new brand and checks its first product, and a
 * product that becomes checked turns into SelectedProduct. BackCommand only clears
 * IsSelectedBrand, and a disconnect closes the dialog with false.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Project.Events;
using Project.Shell.View.AndroidGuide;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Utilities.TWeb;
using Utilities.WPF;
using Service.Android.Connection;
using Utilities.WPF.UI;

namespace Project.Shell.ViewModel.AndroidGuide
{
    public class SelectBrandViewModel : DialogWindowBase
    {

        private TextBlock _SelectBrandTitle;
        public TextBlock SelectBrandTitle
        {
            get { return _SelectBrandTitle; }
            set { SetProperty(ref _SelectBrandTitle, value); }
        }
        private Visibility _BackVisibility = Visibility.Collapsed;
        public Visibility BackVisibility
        {
            get { return _BackVisibility; }
            set { SetProperty(ref _BackVisibility, value); }
        }
        private Visibility _SelectBrandVisibility = Visibility.Collapsed;
        public Visibility SelectBrandVisibility
        {
            get { return _SelectBrandVisibility; }
            set { SetProperty(ref _SelectBrandVisibility, value); }
        }
        private bool _IsLoad;
        public bool IsLoad
        {
            get { return _IsLoad; }
            set
            {
                SetProperty(ref _IsLoad, value);

            }
        }
        private string _url;
        public string Url
        {
            get { return _url; }
            set
            {
                SetProperty(ref _url, value);
            }
        }
        private string _ButtonContent;

        public string ButtonContent
        {
            get { return _ButtonContent; }
            set { SetProperty(ref _ButtonContent, value); }
        }

        /// <summary>
        /// Rebuilt on every DialogOpened; each entry's CommandClick calls OnClickBrand.
        /// </summary>
        public ObservableCollection<DeviceBrand> Devices { get; set; }

        public DelegateCommand CloseCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand RefreshCommand { get; }
        public DelegateCommand ViewWebCommand { get; }
        public DelegateCommand<RoutedEventArgs> LoadedCommand { get; }

        /// <summary>
        /// Set to true by any brand click and to false by BackCommand.
        /// </summary>
        private bool isSelectedBrand;
        public bool IsSelectedBrand
        {
            get { return isSelectedBrand; }
            set { SetProperty(ref isSelectedBrand, value); }
        }
        private bool isShowSelectionLine;
        public bool IsShowSelectionLine
        {
            get { return isShowSelectionLine; }
            set { SetProperty(ref isShowSelectionLine, value); }
        }
        private DeviceBrand selectedBrand;
        public DeviceBrand SelectedBrand
        {
            get { return selectedBrand; }
            set { SetProperty(ref selectedBrand, value); }
        }
        private DeviceProduct selectedProduct;
        public DeviceProduct SelectedProduct
        {
            get { return selectedProduct; }
            set { SetProperty(ref selectedProduct, value); }
        }
        /// <summary>
        /// True when the selected product has at most four guide steps.
        /// </summary>
        private bool isOnlyOneItem;
        public bool IsOnlyOneItem
        {
            get { return isOnlyOneItem; }
            set { SetProperty(ref isOnlyOneItem, value); }
        }

        private SelectBrandView _selectBrandView;
        /// <summary>
        /// ButtonContent is read from resources once, here. Devices starts empty and is filled in
        /// DialogOpened.
        /// </summary>
        public SelectBrandViewModel()
        {
            BackVisibility = Visibility.Collapsed;
            ButtonContent = GetResourceValue("PTP_ConnectHelp_Close");
            Devices = new ObservableCollection<DeviceBrand>();
            BackCommand = new DelegateCommand(OnBack);
            CloseCommand = new DelegateCommand(() =>
            {
                CloseDialog(true);
            });
        }

        private void OnBack()
        {
            IsSelectedBrand = false;
        }
        /// <summary>
        /// Replaces SelectBrandTitle with a plain 16 pt title and left-aligns the view's Title at a
        /// 45 px left margin.
        /// </summary>
        public TextBlock CreateText()
        {
            SelectBrandTitle = new TextBlock();
            SelectBrandTitle.Text = GetResourceValue("AndroidConnnectGuider_Title");
            SelectBrandTitle.FontSize = 16;
            _selectBrandView.Title.HorizontalAlignment = HorizontalAlignment.Left;
            _selectBrandView.Title.Margin = new Thickness(45, 0, 0, 0);
            return SelectBrandTitle;
        }
        /// <summary>
        /// Replaces SelectBrandTitle with a 14 pt clickable text block whose command opens the
        /// debug guide link; DialogOpened uses this variant.
        /// </summary>
        public TextBlock CreateClickText()
        {
            var brush = GetResourceObject("Brush_Foreground_Normal") as Brush;
            SelectBrandTitle = UITool.CreateClickTextBlock(GetResourceValue("AndroidUSBGuider_Title"), brush, GetResourceValue("USBDebug_HeightLight"), GetResourceValue("USBDebug_HeightLight"), new DelegateCommand(() =>
            {
                WebTool.OpenWebPage(GetResourceValue("Connect_Debug_Guide_Link_Value"));
            }), "StyleFontButton");
            SelectBrandTitle.FontSize = 14;
            return SelectBrandTitle;
        }
        /// <summary>
        /// Clearing Devices before AddRange keeps a reopened dialog from doubling the brand list.
        /// The disconnect handler added here is removed in DialogClosed, so AndroidConnect.Instance
        /// stops calling into this dialog once it closes.
        /// </summary>
        public override void DialogOpened(IDialogParameters parameters)
        {
            CreateClickText();
            Devices.Clear();
            Devices.AddRange(CreateDeviceBrands());
            base.DialogOpened(parameters);
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            TracingUserAction.Instance.SubmitAction(EventCategory.DeviceConnect, EventAction.WindowsConnectionGuideOpen, "1");
        }
        public override void DialogClosed()
        {
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            base.DialogClosed();
        }
        /// <summary>
        /// Any disconnect closes the dialog with false, whichever device it was; the AdbDevice
        /// argument is not checked.
        /// </summary>
        private void Instance_DeviceDisconnectedEvent(AdbDevice obj)
        {
            CloseDialog(false);
        }
        /// <summary>
        /// Makes one DeviceBrand per BrandType value, in the order Enum.GetValues returns them. The
        /// logo keys embed the enum name, so a value named X looks up IMG_ConnectionGuide_X_Logo
        /// and IMG_ConnectionGuide_X_Logo_Small. Every case adds at least one product, which
        /// OnClickBrand relies on when it calls First().
        /// </summary>
        private List<DeviceBrand> CreateDeviceBrands()
        {
            List<DeviceBrand> result = new List<DeviceBrand>();
            foreach (var value in Enum.GetValues(typeof(BrandType)))
            {
                // Round-trips the boxed value through its name to get a typed BrandType.
                var brand = (BrandType)Enum.Parse(typeof(BrandType), value.ToString());
                var deviceBrand = new DeviceBrand();
                deviceBrand.Logo = GetImageSourceValue(string.Format("IMG_ConnectionGuide_{0}_Logo", brand));
                deviceBrand.LogoSmall = GetImageSourceValue(string.Format("IMG_ConnectionGuide_{0}_Logo_Small", brand));
                switch (brand)
                {
                    case BrandType.Samsung:
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Galaxy S8/S8+", "IMG_ConnectionGuide_{0}_GalaxyS8_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Galaxy S5/S6/S7", "IMG_ConnectionGuide_{0}_GalaxyS5_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Galaxy Note", "IMG_ConnectionGuide_{0}_GalaxyNote_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Galaxy J", "IMG_ConnectionGuide_{0}_GalaxyJ_Step"));
                        break;
                    case BrandType.HuaWei:
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Huawei Honor", "IMG_ConnectionGuide_{0}_Honor_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Huawei Mate", "IMG_ConnectionGuide_{0}_Mate_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Huawei P", "IMG_ConnectionGuide_{0}_P_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, GetResourceValue("Other"), "IMG_ConnectionGuide_{0}_Step"));
                        break;
                    case BrandType.Xiaomi:
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "MiPlay", "IMG_ConnectionGuide_{0}_MiPlay_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Redmi", "IMG_ConnectionGuide_{0}_Redmi_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "Xiaomi", "IMG_ConnectionGuide_{0}_xiaomi_Step"));
                        // A "More" entry has no steps: it has an empty key and isNoStep true, and
                        // it carries a default image, tip text and click URL instead.
                        var xiaomiMore = CreateProduct(brand, GetResourceValue("More"), "", true);
                        xiaomiMore.DefaultClickUrl = GetResourceValue("URL_ConnectTip");
                        xiaomiMore.DefaultImage = GetImageSourceValue("IMG_ConnectionGuide_Xiaomi_More");
                        var mimuText = GetResourceValue("MIMU_Title");
                        xiaomiMore.DefaultTip = UITool.CreateClickTextBlock(mimuText, GetBrushValue("Brush_Foreground_Explian"), GetResourceValue("MIMU_Tip"), GetResourceValue("MIMU_Tip"), new DelegateCommand(() =>
                        {
                            WebTool.OpenWebPage(GetResourceValue("URL_ConnectTip"));
                        }), "StyleFontButton");
                        deviceBrand.BrandTypes.Add(xiaomiMore);
                        break;
                    // Only this case sets IsDefault. Its key templates contain no {0}, so the
                    // brand name is not inserted.
                    case BrandType.Android:
                        deviceBrand.IsDefault = true;
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, GetResourceValue("Android_above6"), "IMG_ConnectionGuide_Android_6_Step"));
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, GetResourceValue("Android_between4_5"), "IMG_ConnectionGuide_Android_5_Step"));
                        var contactText = GetResourceValue("ContactUs_Tip");
                        var AndroidMore = CreateProduct(brand, GetResourceValue("Android_below5"), "", true);
                        AndroidMore.DefaultImage = GetImageSourceValue("IMG_ConnectionGuide_Android_More");
                        AndroidMore.DefaultTip = UITool.CreateClickTextBlock(contactText, GetBrushValue("Brush_Foreground_Explian"), GetResourceValue("ContactUs_ButtonTip"), GetResourceValue("ContactUs_ButtonTip"), new DelegateCommand(() =>
                        {
                            // This tip's command publishes EventOpenSupportWindow instead of
                            // opening a web page.
                            GetEvent<EventOpenSupportWindow>().Publish(new OpenSupportWindowParameter());
                        }), "StyleFontButton");
                        deviceBrand.BrandTypes.Add(AndroidMore);
                        break;
                    // A brand without its own case gets one unnamed product, so
                    // IsShowSelectionLine stays false for it.
                    default:
                        deviceBrand.BrandTypes.Add(CreateProduct(brand, "", "IMG_ConnectionGuide_{0}_Step"));
                        break;
                }
                deviceBrand.CommandClick = new DelegateCommand<object>(OnClickBrand);
                result.Add(deviceBrand);
            }
            return result;
        }
        /// <summary>
        /// Builds a step list only for products that have steps, replacing {0} in the key template
        /// with the brand name. For example, for a value named X, IMG_ConnectionGuide_{0}_P_Step
        /// becomes IMG_ConnectionGuide_X_P_Step. Every product, with or without steps, reports
        /// checks to Product_CheckChangedEvent.
        /// </summary>
        private DeviceProduct CreateProduct(BrandType brandType, string name, string key, bool isNoStep = false)
        {
            var result = new DeviceProduct()
            {
                ProductType = name,
                IsHasStep = !isNoStep
            };
            if (!isNoStep)
            {
                result.CreateList(string.Format(key, brandType.ToString()));
            }
            result.CheckChangedEvent += Product_CheckChangedEvent;
            return result;
        }
        /// <summary>
        /// Only a product that becomes checked updates SelectedProduct; unchecks, such as those
        /// OnClickBrand makes, are ignored. IsOnlyOneItem is true for up to four steps: 4 steps
        /// gives true and 5 gives false.
        /// </summary>
        private void Product_CheckChangedEvent(SelectionChagedArg obj)
        {
            if (obj.Data.IsChecked == true)
            {
                SelectedProduct = (DeviceProduct)obj.Data;
                IsOnlyOneItem = SelectedProduct.GuideSteps.Count <= 4;
            }
        }
        /// <summary>
        /// Unchecks the old brand's products before switching, so returning to that brand later
        /// shows no stale check. Checking the new brand's first product marks it selected, and
        /// SelectedProduct itself is set in Product_CheckChangedEvent, not here. A brand with more
        /// than one product shows the selection line. An argument that is not a DeviceBrand leaves
        /// SelectedBrand null while IsSelectedBrand stays true.
        /// </summary>
        private void OnClickBrand(object obj)
        {
            SelectedBrand?.BrandTypes.ForEach(p => p.IsChecked = false);
            IsSelectedBrand = true;
            SelectedBrand = obj as DeviceBrand;
            if (SelectedBrand != null)
            {
                IsShowSelectionLine = SelectedBrand.BrandTypes.Count > 1;
                SelectedBrand.BrandTypes.First().IsChecked = true;
            }
        }
    }
}
