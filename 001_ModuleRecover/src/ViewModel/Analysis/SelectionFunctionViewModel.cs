/*
 * Builds the four-entry menu of recovery functions and turns a user's pick into a navigation. The
 * constructor fills FunctionList once and subscribes to each entry's selection event. When an
 * entry becomes selected, the handler sets the tracking category on the shared module parameter,
 * stores the entry's list index as a navigation parameter and navigates the
 * "Recover_SwitchFunction" region to the entry's module type. Each time this page is navigated to,
 * OnNavigatedTo re-enables all entries and reselects the entry at the stored index, so the stored
 * index depends on the order in which CreateFunctionList adds the entries.
 */
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.Model.SwtchFunction;
using Project.Enums.Control;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Regions;
using Core.Tracing.Enum;
using Utilities;

namespace Module.Recover.ViewModel.Analysis
{
    /// <summary>
    ///     恢复功能选择页面VM
    /// </summary>
    public class SelectionFunctionViewModel : Base.ViewModel.Module.ModuleBase
    {
        #region field/字段

        /// <summary>
        ///     功能列表
        /// </summary>
        private ObservableCollection<ModuleFunction> functionList;

        #endregion

        #region property/属性

        /// <summary>
        ///     功能列表
        /// </summary>
        public ObservableCollection<ModuleFunction> FunctionList
        {
            get { return functionList; }
            set { SetProperty(ref functionList, value); }
        }

        #endregion

        #region constructor/构造函数

        /// <summary>
        ///     构造函数
        /// </summary>
        public SelectionFunctionViewModel()
        {
            // The list is built once per instance, so the handlers attached in CreateFunctionList
            // stay subscribed for the life of this view model.
            CreateFunctionList();
        }

        #endregion

        #region function/功能函数

        /// <summary>
        ///     创建功能列表
        /// </summary>
        private void CreateFunctionList()
        {
            // The order of the Add calls fixes each entry's index: WhatsApp 0, quick 1, deep 2, SD
            // card 3. Item_SelectionChangedEvent stores these indexes and SetSelectFunction reads
            // them back, so reordering the adds changes which entry is restored.
            FunctionList = new ObservableCollection<ModuleFunction>();
            var quickRecover = new ModuleFunction("ModuleEntry_Recover_WhatsApp", NavigationName.cWhatsApp);
            quickRecover.ImageNormal = GetImageSourceValue("IMG_Recover_SwitchFunction_WhatsApp");
            quickRecover.ImageHover = GetImageSourceValue("IMG_Recover_SwitchFunction_WhatsApp");
            quickRecover.ImageDisabled = GetImageSourceValue("IMG_Recover_SwitchFunction_WhatsAppDisabled");
            FunctionList.Add(quickRecover);
            var typeRecover = new ModuleFunction("ModuleEntry_Recover_Quick", NavigationName.cQuickRecover);
            typeRecover.ImageNormal = GetImageSourceValue("IMG_Recover_SwitchFunction_Quick");
            typeRecover.ImageHover = GetImageSourceValue("IMG_Recover_SwitchFunction_Quick");
            typeRecover.ImageDisabled = GetImageSourceValue("IMG_Recover_SwitchFunction_QuickHoverDisabled");
            FunctionList.Add(typeRecover);
            var sdcard = new ModuleFunction("ModuleEntry_Recover_Deep", NavigationName.cDeepRecover);
            sdcard.ImageNormal = GetImageSourceValue("IMG_Recover_SwitchFunction_Deep");
            sdcard.ImageHover = GetImageSourceValue("IMG_Recover_SwitchFunction_Deep");
            sdcard.ImageDisabled = GetImageSourceValue("IMG_Recover_SwitchFunction_DeepDisabled");
            FunctionList.Add(sdcard);
            var whatsApp = new ModuleFunction("ModuleEntry_Recover_SDCard", NavigationName.cSDCard);
            whatsApp.ImageNormal = GetImageSourceValue("IMG_Recover_SwitchFunction_SDCard");
            whatsApp.ImageHover = GetImageSourceValue("IMG_Recover_SwitchFunction_SDCard");
            whatsApp.ImageDisabled = GetImageSourceValue("IMG_Recover_SwitchFunction_SDCardDisabled");
            FunctionList.Add(whatsApp);
            // Subscription runs only after all four entries are added, so each entry gets the
            // handler exactly once.
            foreach (var item in FunctionList)
            {
                item.SelectionChangedEvent += Item_SelectionChangedEvent;
            }
        }

        /// <summary>
        ///     功能列表选中项变化事件
        /// </summary>
        /// <param name="model">变化项</param>
        private void Item_SelectionChangedEvent(SelectionChagedArg model)
        {
            var moduleFunction = model.Data as ModuleFunction;
            // Only a change to selected acts. Deselection events, and events whose Data is not a
            // ModuleFunction, do nothing.
            if (moduleFunction != null && model.Data.IsSelected)
            {
                // A module type outside the four cases leaves TrackingEventCategory at its
                // previous value, but the index is still stored and navigation still happens.
                switch (moduleFunction.ModuleType)
                {
                    case NavigationName.cWhatsApp:
                        ModuleParameter.TrackingEventCategory = EventCategory.cWhatsAppRecover;
                        break;
                    case NavigationName.cDeepRecover:
                        ModuleParameter.TrackingEventCategory = EventCategory.cDeepRecover;
                        break;
                    case NavigationName.cQuickRecover:
                        ModuleParameter.TrackingEventCategory = EventCategory.cQuickRecover;
                        break;
                    case NavigationName.cSDCard:
                        ModuleParameter.TrackingEventCategory = EventCategory.cSDCardRecover;
                        break;
                }
                // The stored value is the list position, not the module type. For example, picking
                // the deep entry stores 2, which SetSelectFunction later uses to reselect it.
                AddNavigateParameter(NavigationParameter.RecoverSwitchFunction, FunctionList.IndexOf(moduleFunction));
                RequestNavigate("Recover_SwitchFunction", moduleFunction.ModuleType);
            }
        }

        /// <summary>
        ///     加载完成事件
        /// </summary>
        /// <param name="navigationContext">参数</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // All entries are enabled again before the base handler runs and before the selection
            // is restored.
            FunctionList.ToList().ForEach(p => p.IsEnabled = true);
            base.OnNavigatedTo(navigationContext);
            // Set after the base handler so this page always shows without a back button.
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            SetSelectFunction();
        }

        /// <summary>
        ///     设置选中功能项
        /// </summary>
        private void SetSelectFunction()
        {
            var index = GetNavigateParameterValue<int>(NavigationParameter.RecoverSwitchFunction);
            // An index outside 0..Count-1 (for example -1 or 4) falls back to the first entry that
            // is already selected, or to 0 if none is. This guarantees that the indexer below
            // never throws.
            if (index < 0 || index >= FunctionList.Count)
            {
                index = 0;
                for (int i = 0; i < FunctionList.Count; i++)
                {
                    if (FunctionList[i].IsSelected)
                    {
                        index = i;
                        break;
                    }
                }
            }
            // Clearing every entry before setting one leaves exactly one entry selected.
            FunctionList.ToList().ForEach(p => p.IsSelected = false);
            FunctionList[index].IsSelected = true;
        }

        #endregion
    }
}
