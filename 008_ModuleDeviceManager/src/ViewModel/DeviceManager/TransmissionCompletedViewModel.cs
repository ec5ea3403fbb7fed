/*
 * Drives the page shown when an Android transfer ends. It turns the shared parameter's outcome
 * flags and the base class's success and failure counts into an animation, a title, tip text and
 * two button labels. OnNavigatedTo must run first: it caches the typed parameter, normalises the
 * success flag, and only then builds text and analytics from it. Both button handlers log the
 * clicked label, then either open the export folder or fall back to OnGoBackEvent. That method
 * returns to the page matching the transfer type, or to the no-connection page once the device is
 * gone.
 */
using Core.Tracing.Enum;
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.Model.Parameter.Dialog.Permission;
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Complete;
using Module.DeviceManager.Model;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Device;
using Service.DllResSvrLibrary;
using Utilities.AppTool;
using TransmissionType = Utilities.AppTool.TransmissionType;
using Utilities.WPF.UI;
using Utilities.Win32;
using System.Linq;
using System.Threading.Tasks;

namespace Module.DeviceManager.ViewModel.DeviceManager
{
	internal class TransmissionCompletedViewModel : CompletedBaseViewModel
	{
		/// <summary>
		/// Typed cast of the module parameter, assigned in OnNavigatedTo. The button handlers and
		/// OnGoBackEvent dereference it, so they rely on navigation having happened first.
		/// </summary>
		private DeviceManagerModuleParameter Parameter;

		/// <summary>
		/// Logs the left button's current label under an action chosen by tracking category
		/// (Attribute41, Attribute45 or Attribute48). It compares against resource strings because
		/// SetViewText sets the label. If the device serial no longer resolves, it goes to the
		/// no-connection page before any type-specific action.
		/// </summary>
		public override void OnCommandLeftButton()
		{
			if (base.ModuleParameter.TrackingEventCategory == EventCategory.AndroidDataToPc)
			{
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_Complete"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute41, "Transfer More");
				}
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_ViewFile"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute41, "View Files");
				}
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_TryAgain"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute41, "Try again");
				}
			}
			if (base.ModuleParameter.TrackingEventCategory == EventCategory.AndroidImportFiles)
			{
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_Complete"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute45, "Transfer More");
				}
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_ViewFile"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute45, "View Files");
				}
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_TryAgain"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute45, "Try again");
				}
			}
			if (base.ModuleParameter.TrackingEventCategory == EventCategory.AndroidConnectedToAndroid)
			{
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_Complete"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute48, "Transfer More");
				}
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_ViewFile"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute48, "View Files");
				}
				if (base.YesConnect == GetResourceValue("DM_TransmissionComplete_Button_TryAgain"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute48, "Try again");
				}
			}
			if (AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(Parameter.DeviceNumber) == null)
			{
				RequestNavigate("DataManager_SwitchFunction", NavigationName.No_Connect);
				return;
			}
			switch (Parameter.TransmissionType)
			{
			default:
				return;
			case TransmissionType.Import:
			case TransmissionType.DeviceToDevice:
				OnGoBackEvent();
				return;
			// Export-like types open the export folder only for a complete success that is not
			// PC-to-device. For example, a success with one failure leaves FailedCount at 1, so
			// the user is sent back instead. Transfer types outside the listed cases do nothing.
			case TransmissionType.Files:
			case TransmissionType.CategoryExport:
			case TransmissionType.Export:
				if (Parameter.IsTransferSuccess && base.FailedCount == 0.0 && !Parameter.IsPCToDevice)
				{
					WindowsTool.OpenInFolder(Service.Export.ExportService.ExportBase.ExportPath);
				}
				else
				{
					OnGoBackEvent();
				}
				return;
			}
		}

		/// <summary>
		/// Acts only for the three export-like transfer types; any other type returns before
		/// logging. The folder opens only on partial success, where SetViewText labelled this
		/// button View File. With zero successes or zero failures it goes back.
		/// </summary>
		public override void OnCommandRightButton()
		{
			switch (Parameter.TransmissionType)
			{
			default:
				return;
			case TransmissionType.CategoryExport:
			case TransmissionType.Export:
			case TransmissionType.Files:
				break;
			}
			if (base.ModuleParameter.TrackingEventCategory == EventCategory.AndroidDataToPc)
			{
				if (base.NoContent == GetResourceValue("DM_TransmissionComplete_Button_Complete"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute41, "Transfer More");
				}
				if (base.NoContent == GetResourceValue("DM_TransmissionComplete_Button_ViewFile"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute41, "View Files");
				}
				if (base.NoContent == GetResourceValue("DM_TransmissionComplete_Button_TryAgain"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute41, "Try again");
				}
			}
			if (base.ModuleParameter.TrackingEventCategory == EventCategory.AndroidConnectedToAndroid)
			{
				if (base.NoContent == GetResourceValue("DM_TransmissionComplete_Button_Complete"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute48, "Transfer More");
				}
				if (base.NoContent == GetResourceValue("DM_TransmissionComplete_Button_ViewFile"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute48, "View Files");
				}
				if (base.NoContent == GetResourceValue("DM_TransmissionComplete_Button_TryAgain"))
				{
					base.ModuleParameter.SubmitAction(EventAction.Attribute48, "Try again");
				}
			}
			if (base.FailedCount > 0.0 && base.SuccessCount > 0.0)
			{
				WindowsTool.OpenInFolder(Service.Export.ExportService.ExportBase.ExportPath);
			}
			else
			{
				OnGoBackEvent();
			}
		}

		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			Parameter = (DeviceManagerModuleParameter)base.ModuleParameter;
			if (Parameter.TransmissionType == TransmissionType.Files)
			{
				Parameter.IsNeedReadFilesData = true;
			}
			CommitDevice(PageType.DataManagerTransfComplete, Parameter.DeviceNumber, Parameter.DeviceNumber);
			// A reported success with nothing transferred is downgraded to failure here, before
			// the animation, view text and analytics read the flag. Moving this later would show a
			// success screen for zero items.
			if (Parameter.IsTransferSuccess && base.SuccessCount == 0.0)
			{
				Parameter.IsTransferSuccess = false;
			}
			// Picks one of four animations from two flags: direction (PC to device or device to
			// PC) and success.
			if (Parameter.IsPCToDevice)
			{
				if (Parameter.IsTransferSuccess)
				{
					base.CompleteAnimation = new AnimationFinishedSuccessView();
				}
				else
				{
					base.CompleteAnimation = new AnimationFinishedFailedView();
				}
			}
			else if (Parameter.IsTransferSuccess)
			{
				base.CompleteAnimation = new AnimationComputerFinishedSuccessView();
			}
			else
			{
				base.CompleteAnimation = new AnimationComputerFinishedFailedView();
			}
			base.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
			base.ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
			// Records the number of transferred items against the device. It uses the Android or
			// PC content limit depending on direction, and the double count is truncated to int.
			SetLimitItemCount(Parameter.DeviceNumber, Parameter.IsPCToDevice ? LimitType.android_content : LimitType.pc_content, (int)base.SuccessCount);
			SetViewText();
			SetGoogleTracing();
			// Runs after SetViewText, so a skipped or successful transfer shows the second button
			// again even where SetViewText's failure branch had hidden it.
			if (base.ModuleParameter.IsTransferSkiped)
			{
				base.ShowNoContent = true;
			}
			else if (base.ModuleParameter.IsTransferSuccess)
			{
				base.ShowNoContent = true;
			}
			else
			{
				base.ShowErrorTip = false;
			}
			// Imports and PC-to-device transfers never show the second button. When WhatsApp data
			// was among the selections, the permission dialog is opened on a worker thread through
			// Task.Run.
			if (Parameter.TransmissionType == TransmissionType.Import || Parameter.IsPCToDevice)
			{
				base.ShowNoContent = false;
				if (Parameter.SelectedData.ContainsKey(Project.Enums.Data.DataCategory.Whatsapp))
				{
					Task.Run(OpenPermissionCheckDialog);
				}
			}
		}

		/// <summary>
		/// Submits the outcome label from ResultLable under an action chosen by tracking category.
		/// Both device-to-device categories build their action name from the selected data category
		/// and the tool button type. Other categories submit nothing.
		/// </summary>
		private void SetGoogleTracing()
		{
			string result = ResultLable();
			switch (base.ModuleParameter.TrackingEventCategory)
			{
			default:
				return;
			case EventCategory.AndroidDataToPc:
				base.ModuleParameter.SubmitAction(EventAction.AppExport, result);
				return;
			case EventCategory.AndroidImportFiles:
				base.ModuleParameter.SubmitAction(EventAction.Attribute40, result);
				return;
			case EventCategory.AndroidConnectedToAndroid:
			case EventCategory.AndroidConnectedToAndroidCategory:
				string action = TrackingHelper.GetInstance.SetTrackingResult(Parameter.SelectedDataCategory, Parameter.toolButtonType);
				base.ModuleParameter.SubmitAction(action, result);
				return;
			}
		}

		/// <summary>
		/// A skip takes priority over success, and a success with any entries in the shared
		/// ResultDataManager list counts as partial. Because OnNavigatedTo has already downgraded
		/// zero-item successes, those report Failure.
		/// </summary>
		private string ResultLable()
		{
			string result = "";
			if (Parameter.IsTransferSkiped)
			{
				result = "Stop";
			}
			else if (Parameter.IsTransferSuccess)
			{
				if (ResultDataManager.Instance.ResultList.Any())
				{
					result = "Partial Success";
				}
				else
				{
					result = "Successfully";
				}
			}
			else
			{
				result = "Failure";
			}
			return result;
		}

		/// <summary>
		/// Chooses texts from the success flag and the counts. Partial success picks one of four
		/// tip keys by whether SuccessCount is at most 1 and whether FailedCount equals 1. For
		/// example, SuccessCount 3 and FailedCount 2 gives PartialSuccess22, and 1 and 1 gives
		/// PartialSuccess11. The format receives success as {0} and failure as {1}.
		/// </summary>
		private void SetViewText()
		{
			if (Parameter.IsTransferSuccess)
			{
				if (base.FailedCount > 0.0)
				{
					base.CompleteTitle = GetResourceValue("DM_TransmissionComplete_Title_Failed");
					string key = "";
					if (base.SuccessCount <= 1.0)
					{
						key = ((base.FailedCount == 1.0) ? "DM_TransmissionComplete_Tip_PartialSuccess11" : "DM_TransmissionComplete_Tip_PartialSuccess12");
					}
					else
					{
						key = ((base.FailedCount == 1.0) ? "DM_TransmissionComplete_Tip_PartialSuccess21" : "DM_TransmissionComplete_Tip_PartialSuccess22");
					}
					new DelegateCommand(OnViewFailedItems);
					base.CompleteTip = string.Format(GetResourceValue(key), base.SuccessCount, base.FailedCount);
					base.YesConnect = GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
					base.NoContent = GetResourceValue("DM_TransmissionComplete_Button_ViewFile");
				}
				else
				{
					base.CompleteTitle = GetResourceValue("DM_TransmissionComplete_Title_Success");
					base.CompleteTip = string.Format(GetResourceValue((base.SuccessCount > 1.0) ? "DM_TransmissionComplete_Tip_Success1" : "DM_TransmissionComplete_Tip_Success"), base.SuccessCount);
					// On full success the left button reads Complete for PC-to-device transfers
					// and View File otherwise. This matches the left handler, which only opens the
					// folder when the transfer is not PC-to-device.
					base.YesConnect = GetResourceValue(Parameter.IsPCToDevice ? "DM_TransmissionComplete_Button_Complete" : "DM_TransmissionComplete_Button_ViewFile");
					base.NoContent = GetResourceValue("DM_TransmissionComplete_Button_Complete");
				}
			}
			else
			{
				base.ShowNoContent = false;
				base.CompleteTitle = GetResourceValue("DM_TransmissionComplete_Title_Failed");
				string text = string.Format(GetResourceValue((base.FailedCount > 1.0) ? "DM_TransmissionComplete_Tip_Failed1" : "DM_TransmissionComplete_Tip_Failed"), base.FailedCount);
				DelegateCommand viewFailedItemsCommand = new DelegateCommand(OnViewFailedItems);
				// On failure the tip becomes a clickable text block whose link runs
				// OnViewFailedItems to open the failure reasons. The buttons then offer Try Again
				// and Complete.
				base.CompleteTip = UITool.CreateClickTextBlock(text, GetBrushValue("Brush_Foreground_Explian"), "XXXX", GetResourceValue("SDCardRecvoer_Finished_PartialSuccess_Button_ViewItem"), viewFailedItemsCommand);
				base.YesConnect = GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
				base.NoContent = GetResourceValue("DM_TransmissionComplete_Button_Complete");
			}
		}

		private void OnViewFailedItems()
		{
			OpenFailedReason();
		}

		/// <summary>
		/// Returns to the setup page for the transfer type, with category export and
		/// device-to-device sharing the category page. A missing device overrides this with the
		/// no-connection page, and unlisted types stay put.
		/// </summary>
		public override void OnGoBackEvent()
		{
			if (AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(Parameter.DeviceNumber) == null)
			{
				RequestNavigate("DataManager_SwitchFunction", NavigationName.No_Connect);
				return;
			}
			switch (Parameter.TransmissionType)
			{
			default:
				return;
			case TransmissionType.Import:
				RequestNavigate("DataManager_SwitchFunction", NavigationName.Import);
				return;
			case TransmissionType.Export:
				RequestNavigate("DataManager_SwitchFunction", NavigationName.ExportAll);
				return;
			case TransmissionType.Files:
				RequestNavigate("DataManager_SwitchFunction", NavigationName.ImportFiles);
				return;
			case TransmissionType.CategoryExport:
			case TransmissionType.DeviceToDevice:
				RequestNavigate("DataManager_SwitchFunction", NavigationName.ExportCategory);
				return;
			}
		}

		public override void OnCommandHelp()
		{
			base.OnCommandHelp();
		}

		/// <summary>
		/// Both share handlers run the base behaviour and then log a share event labelled Data
		/// Manage.
		/// </summary>
		protected override void OnCommandFacebookShare()
		{
			base.OnCommandFacebookShare();
			base.ModuleParameter.SubmitAction(EventCategory.FacebookShare, EventAction.Attribute199, TrackingLableType.IosDevice, "Data Manage");
		}

		protected override void OnCommandTwitterShare()
		{
			base.OnCommandTwitterShare();
			base.ModuleParameter.SubmitAction(EventCategory.FacebookShare, EventAction.Attribute200, TrackingLableType.IosDevice, "Data Manage");
		}

		/// <summary>
		/// Passes the parameter's TargetNumber rather than DeviceNumber, along with permission type
		/// 2, then opens the Android permission dialog. OnNavigatedTo invokes it through Task.Run.
		/// </summary>
		private void OpenPermissionCheckDialog()
		{
			AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, new AndroidPermissionParameter
			{
				deviceNumber = Parameter.TargetNumber,
				checkPermissionType = 2
			});
			OpenDialogWindow(DialogWindowName.AndroidPermissionDialog, "", true);
		}
	}
}
