/*
 * Shows a guide dialog with three localized pictures and reports a tracing action when it opens.
 * The pictures are chosen when the view's Loaded event runs the loaded command, so the three image
 * properties stay null until then. The "only scan" command closes the dialog with a true result.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.ViewModel.DialogWindow;
using Project.Enums.Control;
using Prism.Commands;
using Prism.Services.Dialogs;
using Resource.Utilities;
using System.Windows;
using System.Windows.Media;

namespace Project.Shell.ViewModel.AndroidGuide
{
    public class MTPViewModel : DialogWindowBase
    {
        public DelegateCommand<RoutedEventArgs> LoadedCommand { get; }
        public DelegateCommand OnlyScanCommand { get; }
        public MTPViewModel()
        {
            LoadedCommand = new DelegateCommand<RoutedEventArgs>(OnLoaded);
            OnlyScanCommand = new DelegateCommand(OnOnlyScan);
        }
        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            TracingUserAction.Instance.SubmitAction(EventCategory.DiscoveryDevice, Core.Tracing.Enum.EventAction.ClickMTPGuideDialogCancelButton, "1");
        }

        private void OnOnlyScan()
        {
            CloseDialog(true);
        }


        private void OnLoaded(RoutedEventArgs obj)
        {
            string cultureName = LanguageSwitchTool.Instance.GetCurrentCultureName();
            // The resource key is the property name, an underscore and the current culture name:
            // for a culture name "en-US" this looks up "OpenMTPModelImage1_en-US". The same
            // pattern is used for all three images.
            OpenMTPModelImage1 = GetImageSourceValue($"{nameof(OpenMTPModelImage1)}_{cultureName}");
            OpenMTPModelImage2 = GetImageSourceValue($"{nameof(OpenMTPModelImage2)}_{cultureName}");
            OpenMTPModelImage3 = GetImageSourceValue($"{nameof(OpenMTPModelImage3)}_{cultureName}");
        }

        private ImageSource openMTPModelImage1;
        public ImageSource OpenMTPModelImage1 { get => openMTPModelImage1; set => SetProperty(ref openMTPModelImage1, value); }
        private ImageSource openMTPModelImage2;
        public ImageSource OpenMTPModelImage2 { get => openMTPModelImage2; set => SetProperty(ref openMTPModelImage2, value); }
        private ImageSource openMTPModelImage3;
        public ImageSource OpenMTPModelImage3 { get => openMTPModelImage3; set => SetProperty(ref openMTPModelImage3, value); }
    }
}
