using Module.Base.ViewModel.Module;
using Module.Recover.Model;
using Module.Recover.Model.SDCard;
using PartitionScan.Model.PartitionData;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using System.Collections.ObjectModel;
using System.Linq;
using Utilities.AppTool;
using Utilities.FileFolderDialog;
using Utilities.ThreadInvoke;

namespace Module.Recover.ViewModel.Analysis.SDCard
{
    /// <summary>
    /// SD card recovery's data page: scans the chosen card's partition once per choice, lists what
    /// it found, and hands the checked items and the chosen folder to the transfer.
    /// </summary>
    public class SRDataDisplayedViewModel : ModuleBase
    {
        private SDCardRecoverParameter _parameter;
        private bool isLoadingData;

        public SRDataDisplayedViewModel()
        {
            CommandToPC = new DelegateCommand(OnCommandToPC);
        }

        public ObservableCollection<SDCardDataItem> DataItems { get; } = new ObservableCollection<SDCardDataItem>();

        public bool IsLoadingData
        {
            get { return isLoadingData; }
            set { SetProperty(ref isLoadingData, value); }
        }

        public DelegateCommand CommandToPC { get; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            _parameter = ((RecoverModuleParameter)ModuleParameter).SDCardParameter;
            // Coming back from the transfer keeps the list; a newly chosen card is scanned afresh.
            if (!_parameter.isNeedScaning)
            {
                return;
            }
            _parameter.isNeedScaning = false;
            DataItems.Clear();
            IsLoadingData = true;
            var partition = _parameter.partitionScan;
            FunctionInvoke.InvokeByThread(() =>
            {
                var root = partition.Scan();
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    foreach (var file in root.Child)
                    {
                        DataItems.Add(new SDCardDataItem(file) { IsChecked = false });
                    }
                });
            }, "SDCardScan", null, result => IsLoadingData = false);
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.SD_Card_RecoverView_Connected);
            base.OnGoBackEvent();
        }

        private void OnCommandToPC()
        {
            var selected = DataItems.Where(p => p.IsChecked == true).ToList();
            if (IsLoadingData || selected.Count == 0)
            {
                return;
            }
            string folder = ChooseDialogTool.OpenSelectFolderDialog(_parameter.saveFolderPath ?? "");
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }
            _parameter.SelectedItems = selected;
            _parameter.saveFolderPath = folder;
            ResultDataManager.ClearRecord();
            ResultDataManager.Instance.AddTotalCount(selected.Sum(p => CountFiles(p._file)));
            RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.QP_DataTransfer);
        }

        private static int CountFiles(FileItem item)
        {
            return item.Child.Count == 0 ? 1 : item.Child.Sum(CountFiles);
        }
    }
}
