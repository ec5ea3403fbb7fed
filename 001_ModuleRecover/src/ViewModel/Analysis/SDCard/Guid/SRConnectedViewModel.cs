/*
 * Drives the guide step shown when removable disks are connected. It lists the available disks
 * from PartitionTool as selectable items and keeps that list in step with disk add and remove
 * events while the view is active. On Next it builds a partition scanner for the selected disk,
 * stores it in the shared SD card recovery parameter and navigates on. The disk event subscription
 * is added in OnNavigatedTo and removed in OnNavigatedFrom. When the last disk goes away, the view
 * switches to the not-connected view.
 */
using PartitionScan.Model;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Recover.Model;
using Module.Recover.Model.SDCard;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Module.Base.Model.Parameter;
using Core.Tracing.Enum;
using System.Collections.ObjectModel;
using System.Linq;
using Utilities.Extensions;

namespace Module.Recover.ViewModel.Analysis.SDCard.Guid
{
    public class SRConnectedViewModel : GuideViewModelBase
    {
        #region Properties

        /// <summary>
        /// Rebuilt by Init on every navigation and disk change; the chosen disk is whichever item
        /// has IsSelected set.
        /// </summary>
        public ObservableCollection<SDCardItem> DataItems { get; private set; }

        /// <summary>
        /// The SD card parameter taken from RecoverModuleParameter in OnNavigatedTo, so it is null
        /// until then; OnCommandNext writes the chosen disk and scanner into it for later steps.
        /// </summary>
        SDCardRecoverParameter parameter;

        string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        string _tip;
        public string Tip
        {
            get { return _tip; }
            set { SetProperty(ref _tip, value); }
        }

        /// <summary>
        /// True only when more than one disk is listed, so a single disk needs no choosing.
        /// </summary>
        bool _showCheck;
        public bool ShowCheck
        {
            get { return _showCheck; }
            set { SetProperty(ref _showCheck, value); }
        }


        public DelegateCommand CommandNext { get; private set; }

        #endregion

        #region C'tor

        public SRConnectedViewModel()
        {
            DataItems = new ObservableCollection<SDCardItem>();

            CommandNext = new DelegateCommand(OnCommandNext);
           
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Pairs with the subscription in OnNavigatedTo, so the PartitionTool singleton stops
            // calling this view model once it is left.
            PartitionScan.Utilities.PartitionTool.Instance.AvailableDiskChanged -= Instance_AvailableDiskChanged;
            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            DataItems.Clear();

            PartitionScan.Utilities.PartitionTool.Instance.AvailableDiskChanged += Instance_AvailableDiskChanged;

            base.OnNavigatedTo(navigationContext);

            // Runs after base.OnNavigatedTo; the cast throws InvalidCastException if the module
            // parameter is not a RecoverModuleParameter.
            RecoverModuleParameter p = (RecoverModuleParameter)ModuleParameter;
            parameter = p.SDCardParameter;

            Init();

            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            // The label is "Standard Recovery" when deleted data is scanned and "Advanced
            // Recovery" otherwise.
            ModuleParameter.SubmitAction(EventAction.Display, TrackingLableType.FunctionButtonDisplay,
                new[] { parameter.isScanDeletedData ? "Standard Recovery" : "Advanced Recovery" });
        }

        void Instance_AvailableDiskChanged(RemovableDisk obj)
        {
            // DataItems is an ObservableCollection, so the handler changes it only on the main
            // thread.
            Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(new System.Action(() =>
            {
                if (obj.ChangeType == DiskStatusType.ADD)
                {
                    // add
                    SDCardItem item = new SDCardItem(obj);
                    DataItems.Add(item);
                }
                else
                {
                    // remove
                    for (int i = 0; i < DataItems.Count; i++)
                    {
                        // Disks are matched by DiskName.
                        if (DataItems[i]._removableDisk.DiskName == obj.DiskName)
                        {
                            DataItems.RemoveAt(i);
                        }
                    }

                    // With no disk left, GuideParameter is rewritten so the next step is the help
                    // view and back leads to the main SD card view. Then the not-connected view is
                    // shown.
                    if (DataItems.Count == 0)
                    {
                        System.Diagnostics.Trace.TraceInformation("disk changed, available count is zero, go back to disconnect view");
                        // back to not connected view
                        GuideParameter.NextRegionName = RegionNames.Recover_SwitchFunction;
                        GuideParameter.NextViewName = NavigationName.SD_Card_RecoverView_NotConnectedHelp;
                        GuideParameter.PreRegionName = RegionNames.Recover_SwitchFunction;
                        GuideParameter.PreViewName = NavigationName.SD_Card_RecoverView;
                        RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.SD_Card_RecoverView_NotConnected);
                    }
                    else
                    {
                        System.Diagnostics.Trace.TraceInformation(string.Format("disk changed, available count: {0}", DataItems.Count));
                        // If the removed disk was the selected one, the first remaining item is
                        // selected, so Next still has a disk to use.
                        if (DataItems.FirstOrDefault(p => p.IsSelected) == null)
                        {
                            DataItems.First().IsSelected = true;
                        }
                    }
                }

                // Init clears and rebuilds the list from ConnectedDisk, so after any change the
                // list matches PartitionTool's state rather than the edits above.
                Init();
            }));
        }

        public override void OnGoBackEvent()
        {
            // Back goes to the previous step recorded in the guide parameter.
            RequestNavigate(GuideParameter.PreRegionName, GuideParameter.PreViewName);
            base.OnGoBackEvent();
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Init lists only disks with IsAvailable and selects the first one. With three disks, the
        /// plural title is used, the tip is formatted with 3 and checkboxes are shown. With one
        /// disk or none, the singular title and tip are used.
        /// </summary>
        void Init()
        {
            DataItems.Clear();
            foreach (var item in PartitionScan.Utilities.PartitionTool.Instance.ConnectedDisk)
            {
                if (item.IsAvailable)
                {
                    DataItems.Add(new SDCardItem(item));
                }
            }

            if (DataItems.Count > 0)
            {
                DataItems.First().IsSelected = true;
            }

            ShowCheck = DataItems.Count > 1;
            if (DataItems.Count > 1)
            {
                Title = GetResourceValue("SDCardRecvoer_Connected_Title");
                Tip = GetResourceValue("SDCardRecvoer_Connected_Tip").Format(DataItems.Count);
            }
            else
            {
                Title = GetResourceValue("SDCardRecvoer_Connected_One_Title");
                Tip = GetResourceValue("SDCardRecvoer_Connected_One_Tip");
                
            }
        }

        #endregion

        #region Events

        void OnCommandNext()
        {
            ModuleParameter.SubmitAction(EventAction.Click, TrackingLableType.FunctionButtonClick,
                new[] { "Click", parameter.isScanDeletedData ? "Standard Recovery" : "Advanced Recovery" });

            // Null when the list is empty, which only logs.
            SDCardItem item = DataItems.FirstOrDefault(p => p.IsSelected);
            if (item != null)
            {
                // Builds a scanner from the disk letter. A null result shows the InvalidDisk
                // dialog and keeps the user on this page.
                PartitionScan.Partition.PartitionBase part = PartitionScan.Utilities.PartitionTool.Instance.CreatePartitionClass(item._removableDisk.DiskLetter);
                if (part == null)
                {
                    OpenDialogWindow(Project.Enums.Control.DialogWindowName.InvalidDisk, "", true);
                    return;
                }


                // Hands the disk and its scanner to later steps and marks that a scan is needed.
                parameter.partition = item._removableDisk;
                parameter.partitionScan = part;
                parameter.isNeedScaning = true;
                RequestNavigate(GuideParameter.NextRegionName, GuideParameter.NextViewName);
            }
            else
            {
                
                System.Diagnostics.Trace.TraceInformation("select disk is null");
            }
        }

        #endregion
    }
}
