/*
 * Builds the data manager home screen. On each navigation it invalidates the previous device's
 * cached Android data, rebuilds a fixed tree of data categories under one root, enables the
 * function buttons and logs page entry. The next command copies the root and its checked children
 * into the shared module parameter. It then routes to the device home page when a device is
 * connected, or to the no-connection page otherwise, and disables the function buttons again. Back
 * navigation goes to the device switch page.
 */
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.Module;
using Module.DeviceManager.Model;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Project.Events.FunctionButton;
using System.Collections.Generic;

namespace Module.DeviceManager.ViewModel.DeviceManager
{
	public class FunctionInterduceViewModel : ModuleBase
	{
		/// <summary>
		/// Root of the category tree shown on the page. CreateSupportDataItem replaces it wholesale
		/// on every navigation, and SetProperty raises change notification so the bound view
		/// follows.
		/// </summary>
		private DataCategoryBase categoryRoot;

		/// <summary>
		/// Typed view of the module parameter, assigned in OnNavigatedTo. It is still null on the
		/// first navigation, which is why the cache call there uses a null-conditional read.
		/// </summary>
		private DeviceManagerModuleParameter parameter;

		public DataCategoryBase CategoryRoot
		{
			get
			{
				return categoryRoot;
			}
			set
			{
				SetProperty(ref categoryRoot, value);
			}
		}

		public DelegateCommand CommandNext
		{
			get;
		}

		public FunctionInterduceViewModel()
		{
			CommandNext = new DelegateCommand(OnNext);
		}

		/// <summary>
		/// Reads the shared parameter afresh (the local shadows the field) and marks both data and
		/// file data for re-reading. The selection list is cleared first so earlier choices do not
		/// accumulate. Only children whose IsChecked is exactly true are collected; false and null
		/// are skipped.
		/// </summary>
		private void OnNext()
		{
			DeviceManagerModuleParameter parameter = (DeviceManagerModuleParameter)base.ModuleParameter;
			parameter.IsNeedReadData = true;
			parameter.IsNeedReadFilesData = true;
			parameter.SelectedCategory = CategoryRoot;
			parameter.SelectedCategorys.Clear();
			foreach (DataItemBase item in CategoryRoot.Child)
			{
				bool? isChecked = ((ModelBase)item).IsChecked;
				if (isChecked == true)
				{
					parameter.SelectedCategorys.Add((DataCategoryBase)(object)item);
				}
			}
			// When connected, this records the device's serial and name and invalidates that
			// device's cache. When not connected, it sets the flag for the no-connection view
			// instead.
			if (Service.Android.Connection.AndroidConnect.Instance.IsHasDevice)
			{
				parameter.DeviceNumber = Service.Android.Connection.AndroidConnect.Instance.GetDevice.SerialNumber;
				parameter.DeviceName = Service.Android.Connection.AndroidConnect.Instance.GetDeviceName;
				Base.Tool.AndroidDataCacheService.Instance.SetAllDataInvalid(parameter.DeviceNumber);
				base.ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.ClickMerchantJump, Base.Model.Parameter.TrackingLableType.Custom, "；Status: Connected");
				RequestNavigate("DataManager_SwitchFunction", NavigationName.DeviceHome);
			}
			else
			{
				base.ModuleParameter.IsHomeToUnConnectView = true;
				base.ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.ClickMerchantJump, Base.Model.Parameter.TrackingLableType.Custom, "；Status: Unconnected");
				RequestNavigate("DataManager_SwitchFunction", NavigationName.No_Connect);
			}
			// Runs on both branches, turning off the function buttons that OnNavigatedTo turned
			// on.
			GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
		}

		/// <summary>
		/// Builds a root DataManager category with thirteen child categories in the listed order.
		/// Each child is linked to the root as Parent, flagged as loading, and has its checkbox
		/// hidden. RegistCheckChangedEvent is called only after every child has been added.
		/// </summary>
		private void CreateSupportDataItem()
		{
			CategoryRoot = new DataCategoryBase(Project.Enums.Data.DataCategory.DataManager, isNeedCheckItem: false)
			{
				IsShowCheckBox = false
			};
			foreach (Project.Enums.Data.DataCategory current in new List<Project.Enums.Data.DataCategory>
			{
				Project.Enums.Data.DataCategory.Contact,
				Project.Enums.Data.DataCategory.Photo,
				Project.Enums.Data.DataCategory.Messages,
				Project.Enums.Data.DataCategory.Whatsapp,
				Project.Enums.Data.DataCategory.Boot_Log,
				Project.Enums.Data.DataCategory.QQ,
				Project.Enums.Data.DataCategory.Telegram,
				Project.Enums.Data.DataCategory.Facebook_Messages,
				Project.Enums.Data.DataCategory.CallLog,
				Project.Enums.Data.DataCategory.Audio,
				Project.Enums.Data.DataCategory.App,
				Project.Enums.Data.DataCategory.File,
				Project.Enums.Data.DataCategory.Calendar
			})
			{
				DataCategoryBase dataCategoryBase = new DataCategoryBase(current, isNeedCheckItem: false)
				{
					Parent = (ModelBase)CategoryRoot,
					IsLoadingData = true,
					IsShowCheckBox = false
				};
				CategoryRoot.Child.Add(dataCategoryBase);
			}
			CategoryRoot.RegistCheckChangedEvent();
		}

		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			base.ModuleParameter.TrackingEventCategory = Core.Tracing.Enum.EventCategory.DataManageHomepage;
			base.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
			// Invalidates the cache for the device stored on the previous visit, reading it before
			// the field is overwritten on the next line. On the first visit the argument is null.
			Base.Tool.AndroidDataCacheService.Instance.SetAllDataInvalid(parameter?.DeviceNumber);
			parameter = (DeviceManagerModuleParameter)(object)base.ModuleParameter;
			CreateSupportDataItem();
			GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
			base.ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.EnterPage);
		}

		public override void OnGoBackEvent()
		{
			base.OnGoBackEvent();
			RequestNavigate("DataManager_SwitchFunction", NavigationName.DeviceSwitch);
		}
	}
}
