/*
 * Builds the three entry tiles of the extract module and routes a tile selection to its page in
 * the "Extract_SwitchFunction" region. The constructor fills the list and subscribes one handler
 * to every tile. When a tile becomes selected, the handler may set a tracking category, stores the
 * tile's position as a navigation parameter, and requests navigation. On returning to this page,
 * OnNavigatedTo re-enables the tiles, shows the function buttons, hides the back button and uses
 * that stored position to restore exactly one selected tile.
 */
namespace Module.Extract.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Core.Tracing.Enum;

    using Module.Base.Utilities;
    using Module.Base.Model;
    using Module.Base.Model.SwtchFunction;
    using Module.Base.Model.Parameter;
    using Module.Base.ViewModel.Module;

    using Prism.Regions;

    using Project.Enums.Control;

    public class SelectionFunctionViewModel : ModuleBase
    {
        #region Properties
        /// <summary>
        /// Backing field for the tiles; it is replaced once in CreateFunctionList and only read
        /// afterwards.
        /// </summary>
        private ObservableCollection<ModuleFunction> functionList;
        public ObservableCollection<ModuleFunction> FunctionList
        {
            get
            {
                return this.functionList;
            }
            set
            {
                // SetProperty raises the "FunctionList" change notification so a bound view picks
                // up the new collection.
                this.SetProperty(ref this.functionList, value, "FunctionList");
            }
        }
        #endregion

        #region Construct
        public SelectionFunctionViewModel()
        {
            this.CreateFunctionList();
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Tile order here is the index stored by the selection handler and read back by
        /// SetSelectFunction, so reordering changes which tile is restored.
        /// </summary>
        private void CreateFunctionList()
        {
            this.FunctionList = new ObservableCollection<ModuleFunction>();
            
            // The first argument is a resource key; the second is the view name that becomes
            // ModuleType and the navigation target.
            ModuleFunction moduleFunction1 = new ModuleFunction("ModuleEntry_Extract_Phone", NavigationName.ExtractPhone);

            // The normal and hover states use the same image; only the disabled state has its own.
            moduleFunction1.ImageNormal = GetImageSourceValue("IMG_extract1");
            moduleFunction1.ImageHover = GetImageSourceValue("IMG_extract1");
            moduleFunction1.ImageDisabled = GetImageSourceValue("IMG_extract1_Disabled");

            this.FunctionList.Add(moduleFunction1);
            
            ModuleFunction moduleFunction2 = new ModuleFunction("ModuleEntry_Extract_Google", NavigationName.GoogleBackup);

            moduleFunction2.ImageNormal = GetImageSourceValue("IMG_extract2");
            moduleFunction2.ImageHover = GetImageSourceValue("IMG_extract2");
            moduleFunction2.ImageDisabled = GetImageSourceValue("IMG_extract2_Disabled");

            this.FunctionList.Add(moduleFunction2);

            ModuleFunction moduleFunction3 = new ModuleFunction("ModuleEntry_Extract_SIM", NavigationName.SIM);

            moduleFunction3.ImageNormal = GetImageSourceValue("IMG_extract3");
            moduleFunction3.ImageHover = GetImageSourceValue("IMG_extract3");
            moduleFunction3.ImageDisabled = GetImageSourceValue("IMG_extract3_Disabled");

            this.FunctionList.Add(moduleFunction3);
            
            foreach (ModuleFunction item in this.FunctionList)
            {
                // One shared handler serves all tiles; it tells them apart by the ModuleType of
                // the event's data.
                item.SelectionChangedEvent += Item_SelectionChangedEvent;
            }
        }

        private void Item_SelectionChangedEvent(SelectionChagedArg model)
        {
            ModuleFunction switchFunction = model.Data as ModuleFunction;

            // Deselection events and data that is not a ModuleFunction are ignored, so only the
            // newly selected tile navigates.
            if (switchFunction != null && model.Data.IsSelected)
            {
                switch (switchFunction.ModuleType)
                {
                    case NavigationName.ExtractPhone:
                        this.ModuleParameter.TrackingEventCategory = EventCategory.ExtractDataBrokenPhone;
                        break;
                    case NavigationName.SIM:
                        this.ModuleParameter.TrackingEventCategory = EventCategory.ExtractDataSimCard;
                        break;
                    // The GoogleBackup tile falls here and leaves the tracking category unchanged.
                    default:
                        break;

                }
                // Stores the tile's position, for example 1 for the second tile, so
                // SetSelectFunction can reselect it on return.
                this.AddNavigateParameter(NavigationParameter.NavigationIndex, FunctionList.IndexOf(switchFunction));
                this.RequestNavigate("Extract_SwitchFunction", switchFunction.ModuleType);
            }
        }
        #endregion

        #region Event Handler
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Enables every tile before the base handling runs.
            this.FunctionList.ToList().ForEach(p => { p.IsEnabled = true; });

            base.OnNavigatedTo(navigationContext);

            // Tells listeners that function buttons should be enabled.
            base.GetEvent<Project.Events.FunctionButton.FunctionButtonEnabledChanged<bool>>().Publish(true);

            this.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            this.SetSelectFunction();
        }
        #endregion

        #region Functions
        private void SetSelectFunction()
        {
            // The stored position from the last selection; an out-of-range value is replaced
            // below.
            int index = this.GetNavigateParameterValue<int>(NavigationParameter.NavigationIndex);

            // Example: with three tiles, a stored 5 or -1 falls back to the first tile already
            // marked selected, or to tile 0 if none is.
            if (index < 0 || index >= this.FunctionList.Count)
            {
                index = 0;

                for (int i = 0; i < this.FunctionList.Count; i++)
                {
                    if (this.FunctionList[i].IsSelected == true)
                    {
                        index = i;
                        break;
                    }
                }
            }

            // Clearing every flag first ensures exactly one tile ends up selected.
            this.FunctionList.ToList().ForEach(p => { p.IsSelected = false; });
            this.FunctionList[index].IsSelected = true;
        }
        #endregion
    }
}
