using CommonServiceLocator;
using Module.Base.Activity.Enum;
using Module.Base.Activity.Utilities;
using Prism.Commands;
using Service.DllResSvrLibrary;
using System;
using System.Collections.ObjectModel;
using Utilities.Extensions;

namespace Module.Base.Activity.Model
{
    /// <summary>
    /// feature model
    /// </summary>
    public class FeatureModel
        : BaseFeature
    {
        private FunctionModel _functionModel;
        private string _stateStr;
        private bool _isRequesError;
        private string _RequestErrorStr;
        private string _FeatureName;
        private bool isPop;
        private string _FreeTimes;
        private bool _isFreeTimeVisibility;
        /// <summary>
        /// Error Pop
        /// </summary>
        private bool _IsErrorPop;

        /// <summary>
        /// The negation of isActivity: a row that is already activated cannot be selected.
        /// </summary>
        public bool IsCanSelect { get { return  !isActivity; } }

       
        /// <summary>
        /// Child rows built with object initializers use this constructor. They get the hover
        /// commands, but no Feature code and an empty featureModels list.
        /// </summary>
        public FeatureModel()
        {
            TogetCommand = new DelegateCommand<object>(Onget);
            MouseLeaveCommand = new DelegateCommand(Leave);
            MouseEnterCommand = new DelegateCommand(Enter);
            ErrorMouseEnterCommand = new DelegateCommand(ErrorMouseEnter);
            ErrorMouseLeaveCommand = new DelegateCommand(ErrorMouseLeave);
        }
      

        private void ErrorMouseLeave()
        {
            IsErrorPop = false;
        }
        private void ErrorMouseEnter()
        {
            IsErrorPop = true;
        }
        private void Leave()
        {
            IsPop = false;
        }
        private void Enter()
        {
            IsPop = true;
        }

        /// <summary>
        /// 优化构造
        /// </summary>
        /// <param name="functionModel"></param>
        public FeatureModel(FunctionModel functionModel)
        {
            // FunctionModel must be set before CeaateViewList runs, because its switch reads it to
            // choose the code, the title and the rows.
            FunctionModel = functionModel;
            TogetCommand = new DelegateCommand<object>(Onget);
            CeaateViewList();
        }
        public event Action<FeatureModel> OnBuyEvent;
        private void Onget(object obj)
        {
            // The command parameter is cast with as, so a parameter that is not a FeatureModel
            // reaches subscribers as null. With no subscriber, nothing happens.
            OnBuyEvent?.Invoke(obj as FeatureModel );
        }
        public FunctionModel FunctionModel
        {
            get { return _functionModel; }
            set
            {
                SetProperty(ref _functionModel, value);
            }
        }
        public string StateStr
        {
            get { return _stateStr; }
            set
            {
                SetProperty(ref _stateStr, value);
            }
        }

        /// <summary>
        /// 請求是否出錯
        /// </summary>
        public bool isRequesError
        {
            get { return _isRequesError; }
            set
            {
                SetProperty(ref _isRequesError, value);
            }
        }

        /// <summary>
        /// 请求错误提示
        /// </summary>
        public string RequestErrorStr
        {
            get { return _RequestErrorStr; }
            set
            {
                SetProperty(ref _RequestErrorStr, value);
            }
        }

        public string FeatureName
        {
            get => _FeatureName;
            set
            {
                SetProperty(ref _FeatureName, value);
            }
        }
        /// <summary>
        /// Holds the "35-00x" code set by CeaateViewList. It stays null for None, Full_ToolKit and
        /// child rows.
        /// </summary>
        public string Feature { get; set; }
        public bool IsPop
        {
            get { return isPop; }
            set
            {
                SetProperty(ref isPop, value);
            }
        }
        public string FreeTimes
        {
            get { return _FreeTimes; }
            set
            {
                SetProperty(ref _FreeTimes, value);
            }
        }
        public bool isFreeTimeVisibility
        {
            get { return _isFreeTimeVisibility; }
            set
            {
                SetProperty(ref _isFreeTimeVisibility, value);
            }
        }
        public bool IsErrorPop
        {
            get { return _IsErrorPop; }
            set
            {
                SetProperty(ref _IsErrorPop, value);
            }
        }


        public FeatureStatus Status { get; set; }

        /// <summary>
        /// Sub-feature rows in display order; each row's isFree marks it as free or paid.
        /// </summary>
        public ObservableCollection<FeatureModel> featureModels { get; set; } = new ObservableCollection<FeatureModel>();

        /// <summary>
        /// 去购买命令
        /// </summary>
        public DelegateCommand<object> TogetCommand { get; set; }
        /// <summary>
        /// 鼠标离开
        /// </summary>
        public DelegateCommand MouseLeaveCommand { get; set; }
        /// <summary>
        /// 鼠标进入
        /// </summary>
        public DelegateCommand MouseEnterCommand { get; set; }
        /// <summary>
        /// 错误提示进入且展开
        /// </summary>
        public DelegateCommand ErrorMouseEnterCommand { get; set; }
        /// <summary>
        /// 错误提示离开且收缩
        /// </summary>
        public DelegateCommand ErrorMouseLeaveCommand { get; set; }

        #region Method

        /// <summary>
        /// 构建功能界面本地维护数据
        /// </summary>
        private void CeaateViewList()
        {
            // Read once for every model, including ones that never use it, so IRegisterService
            // must be resolvable through ServiceLocator before this constructor runs. Item1 is the
            // used count for Upgrade_OS and Item2 the one for Clear_System_Cache.
            var darety = ServiceLocator.Current.GetInstance<IRegisterService>().ReadUsedTimes();
            switch (FunctionModel)
            {
                // None leaves Feature, FeatureName and the rows unset. Full_ToolKit has no case
                // and ends up the same way.
                case FunctionModel.None:
                    break;
                // Row order is display order. In most modules the free rows come first, then the
                // paid ones; here there are two free and five paid.
                case FunctionModel.Recover_Lost_Data:
                    Feature = "35-004";
                    FeatureName = GetResourceValue("ModuleEntry_Recover_Title");
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Recover_Function1"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Recover_Function2"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Recover_Function3"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Recover_Function4"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Recover_Function5"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Recover_Function6"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Recover_Function7"),
                        isFree = false,
                    });
                    break;
                case FunctionModel.Extract_Importtant_Data:
                    Feature = "35-005";
                    FeatureName = GetResourceValue("ModuleEntry_Extract_Title");
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Extract_Function1"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Extract_Function2"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Extract_Function3"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Extract_Function4"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Extract_Function5"),
                        isFree = false,
                    });
                    break;
                case FunctionModel.Repair_System_Problem:
                    Feature = "35-002";
                    FeatureName = GetResourceValue("ModuleEntry_Repair_Title");
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Repair_Function1"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Repair_Function2"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Repair_Function3"),
                        isFree = false,
                    });
                    break;
                case FunctionModel.Upgrade_OS:
                    Feature = "35-006";
                    // Remaining free uses are shown on the module header and again on the paid
                    // third row, both computed from Item1 against the fixed 3. An Item1 of 2 shows
                    // the singular text formatted with (1, 3).
                    isFreeTimeVisibility = true;
                    FreeTimes = FeatureNameTool.GetReminTimes(darety.Item1);
                    FeatureName = GetResourceValue("ModuleEntry_Reinstall_Title");
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Upgrade_Function1"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Upgrade_Function2"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Upgrade_Function3"),
                        isFree = false,
                        isFreeTimeVisibility = true,
                        FreeTimes = FeatureNameTool.GetReminTimes(darety.Item1),
                    });
                    break;
                case FunctionModel.Clear_System_Cache:
                    Feature = "35-007";
                    // Same pattern as Upgrade_OS, but counted from Item2.
                    isFreeTimeVisibility = true;
                    FreeTimes = FeatureNameTool.GetReminTimes(darety.Item2);
                    FeatureName = GetResourceValue("ModuleEntry_Clean_Title");
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Clear_Function1"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Clear_Function2"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Clear_Function3"),
                        isFree = false,
                        isFreeTimeVisibility = true,
                        FreeTimes = FeatureNameTool.GetReminTimes(darety.Item2),
                    });
                    break;
                case FunctionModel.Remove_FRP_Lock:
                    Feature = "35-001";
                    FeatureName = GetResourceValue("ModuleEntry_Remove_Title");
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Remove_Fcuntion1"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Remove_Fcuntion2"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Remove_Fcuntion3"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("Remove_Fcuntion4"),
                        isFree = false,
                    });
                    break;
                case FunctionModel.Bypass_FRP_Lock:
                    Feature = "35-003";
                    FeatureName = GetResourceValue("ModuleEntry_Bypass_Title");
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("ByPass_Function1"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("ByPass_Function2"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("ByPass_Function3"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("ByPass_Function4"),
                        isFree = false,
                    });
                    break;
                case FunctionModel.Manage_Device_Data:
                    Feature = "35-008";
                    isFreeTimeVisibility = true;
                    // Two free counters, BackupData and InstallApp, each out of 50, are shown
                    // together out of 100. A sum of exactly 100 shows the fixed "100items" text
                    // with no numbers.
                    if (TimeLimitService.Instance.GetFreeCount(LimitType.BackupData) + TimeLimitService.Instance.GetFreeCount(LimitType.InstallApp) == 100)
                    {
                        FreeTimes = GetResourceValue("100items");
                    }
                    else
                    {
                        // Otherwise the sum picks the key and fills it in. 30 + 45 = 75 gives the
                        // plural template formatted with (75, 100); a sum of 1 or less takes the
                        // singular one.
                        FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.BackupData) + TimeLimitService.Instance.GetFreeCount(LimitType.InstallApp)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.BackupData) + TimeLimitService.Instance.GetFreeCount(LimitType.InstallApp),100);
                    }

                    FeatureName = GetResourceValue("ModuleEntry_DataManager_Title");
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip1"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip2"),
                        isFree = true,
                    });
                    // This row shows only the BackupData count against 50; the next row does the
                    // same for InstallApp.
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip3"),
                        isFree = false,
                        isFreeTimeVisibility = true,
                        FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.BackupData)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.BackupData), 50),
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip4"),
                        isFree = false,
                        isFreeTimeVisibility = true,
                        FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.InstallApp)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.InstallApp), 50),
                    });
                    // Free and paid rows are mixed in this module, so the list here is not
                    // free-first.
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip5"),
                        isFree = true,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip6"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip7"),
                        isFree = false,
                    });
                    featureModels.Add(new FeatureModel
                    {
                        FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip8"),
                        isFree = false,
                    });
                    break;
            }
        }

        private string GetResourceValue(string Key)
        {
            // A null or empty key returns an empty string without calling ResourceManager.
            if (string.IsNullOrEmpty(Key))
            {
                return "";

            }
            else
            {
                return Resource.Utilities.ResourceManager.GetResourceValue(Key);
            }

        }

        #endregion
    }

    /// <summary>
    /// 权限状态
    /// </summary>
    public enum FeatureStatus
    {
        /// <summary>
        /// 未设置
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// 可用
        /// </summary>
        Available = 1,
        /// <summary>
        /// 时限过期
        /// </summary>
        Expired = 2,
        /// <summary>
        /// 已达到 机型/电脑 个数限制
        /// </summary>
        OutOfPCLimit = 3,
    }
}
