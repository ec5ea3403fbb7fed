using System.Collections.ObjectModel;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Service.Android.Connection;

namespace Module.Recover.ViewModel.Windows
{
    /// <summary>
    /// Lists the connected phones; OK closes with the chosen one as the result, Cancel without.
    /// </summary>
    public class ChooseDeviceWindowViewModel : DialogWindowBase
    {
        public ObservableCollection<AdbDevice> Devices { get; private set; }

        private AdbDevice _selectedDevice;
        public AdbDevice SelectedDevice
        {
            get { return _selectedDevice; }
            set { SetProperty(ref _selectedDevice, value); }
        }

        public DelegateCommand CommandOK { get; }
        public DelegateCommand CommandCancel { get; }

        public ChooseDeviceWindowViewModel()
        {
            CommandOK = new DelegateCommand(() =>
            {
                if (SelectedDevice != null)
                {
                    CloseDialog(true, SelectedDevice);
                }
            });
            CommandCancel = new DelegateCommand(() => CloseDialog(false));
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            Devices = AndroidConnect.Instance.GetAllDevices();
            RaisePropertyChanged(nameof(Devices));
            if (Devices.Count > 0)
            {
                SelectedDevice = Devices[0];
            }
        }
    }
}
