/*
 * Shows the result screen after a WhatsApp backup, device-to-device transfer or restore, using the
 * shared WhatsAppManagerParameter that earlier steps filled in. OnNavigatedTo must run first. It
 * stores that parameter and picks one of four animations from IsToPc and IsTransferSuccess. It
 * then submits a tracing event and calls the text setter for the FunctionType, which fills the
 * title, the tip and the two button captions. The two button handlers and the back handler branch
 * on the same success flag and FunctionType to navigate onward, open the export folder or open the
 * feedback dialog.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.View.Animation;
using Module.DeviceManager.Model;
using Project.Enums.Control;
using System;
using System.Linq;
using System.Windows;
using Module.Base.ViewModel.Complete;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Data;
using Service.Export;
using ExportService = Service.Export.ExportService;
using Utilities;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Win32;
using Utilities.WPF.UI;

namespace Module.DeviceManager.ViewModel.WhatsAppManager
{
	public class WTransmissionCompletedViewModel : CompletedBaseViewModel
	{
		/// <summary>
		/// Set in OnNavigatedTo. The handlers below use it without a null check, so they rely on
		/// navigation having happened first.
		/// </summary>
		private WhatsAppManagerParameter Parameter;

		/// <summary>
		/// Status word, "Successfully" or "Failure", appended to the tracing payloads this screen
		/// submits.
		/// </summary>
		private string _res;

		/// <summary>
		/// On success, a to-PC result opens the export folder and any other result returns to the
		/// WhatsApp function host. On failure it acts as a retry and goes back to the start view of
		/// the failed flow. A FunctionType outside the three cases does nothing.
		/// </summary>
		public override void OnCommandLeftButton()
		{
			WhatsAppManagerParameter parameter = Parameter;

			if (parameter.IsTransferSuccess)
			{
				WhatsAppFunctionType functionType = parameter.FunctionType;

				switch (functionType)
				{
					case WhatsAppFunctionType.Backup:
					case WhatsAppFunctionType.Transfer:
					case WhatsAppFunctionType.Restore:
						// IsToPc is checked for all three types, so a successful to-PC result of
						// any type opens the export folder instead of navigating.
						if (parameter.IsToPc)
						{
							WindowsTool.OpenInFolder(ExportService.ExportBase.ExportPath, "");
							return;
						}

						RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
							NavigationName.WhatsAppFunctionHost);
						break;
				}
			}
			else
			{
				switch (parameter.FunctionType)
				{
					case WhatsAppFunctionType.Backup:
						RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
							NavigationName.WhatsAppBackup);
						break;
					case WhatsAppFunctionType.Transfer:
						TracingUserAction.Instance.SubmitAction(EventCategory.WAppTransfer, EventAction.WAppTransferFinishClick,
							"Click: Retry");
						RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
							NavigationName.DeviceManager_WhatsApp_NotConnectView);
						break;
					// A failed to-PC restore goes back to choosing the restore file path and
					// submits no retry event, unlike the on-device restore below.
					case WhatsAppFunctionType.Restore:
						if (parameter.IsToPc)
						{
							RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
								NavigationName.WhatsAppRestoreFilePath);
							return;
						}

						TracingUserAction.Instance.SubmitAction(EventCategory.WAppRestore, EventAction.WAppRestoreFinishClick,
							"Click: Retry");
						RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
							NavigationName.WhatsAppRestore);
						break;
				}
			}
		}

		/// <summary>
		/// On success it starts a follow-up flow. On failure it opens the feedback dialog,
		/// submitting a tracing click for transfer and restore but not for backup.
		/// </summary>
		public override void OnCommandRightButton()
		{
			if (Parameter.IsTransferSuccess)
			{
				switch (Parameter.FunctionType)
				{
					case WhatsAppFunctionType.Backup:
						// The same parameter object carries on into the restore flow, so the
						// backup's source device and success flag are cleared before the next
						// screen reads them.
						Parameter.SourceDevice = null;
						Parameter.IsTransferSuccess = false;
						
						RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
							NavigationName.WhatsAppRestore);
						break;
					case WhatsAppFunctionType.Transfer:
						RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
							NavigationName.DeviceManager_WhatsApp_NotConnectView);
						break;
					case WhatsAppFunctionType.Restore:
						// Resets the flags this screen reads so the next restore starts as a full
						// run that has not yet succeeded.
						Parameter.IsTransferSuccess = false;
						Parameter.IsPart = false;
						
						RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
							NavigationName.WhatsAppRestoreFilePath);
						break;
				}
			}
			else
			{
				switch (Parameter.FunctionType)
				{
					case WhatsAppFunctionType.Backup:
						OpenDialogWindowNew(DialogWindowName.FeedBackView, "");
						break;
					case WhatsAppFunctionType.Transfer:
						TracingUserAction.Instance.SubmitAction(EventCategory.WAppTransfer, EventAction.WAppTransferFinishClick,
							"Click: Feedback");
						OpenDialogWindowNew(DialogWindowName.FeedBackView, "");
						break;
					case WhatsAppFunctionType.Restore:
						TracingUserAction.Instance.SubmitAction(EventCategory.WAppRestore, EventAction.WAppRestoreFinishClick,
							"Click: Feedback");
						OpenDialogWindowNew(DialogWindowName.FeedBackView, "");
						break;
				}
			}
		}

		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);

			// Direct cast, so it throws InvalidCastException if the module parameter is of another
			// type.
			Parameter = (WhatsAppManagerParameter)ModuleParameter;
			_res = Parameter.IsTransferSuccess ? "Successfully" : "Failure";

			// Four animations: to PC or to device, each with a success and a failed form.
			if (Parameter.IsToPc)
			{
				if (Parameter.IsTransferSuccess)
				{
					CompleteAnimation = new AnimationComputerFinishedSuccessView();
				}
				else
				{
					CompleteAnimation = new AnimationComputerFinishedFailedView();
				}
			}
			else
			{
				if (Parameter.IsTransferSuccess)
				{
					CompleteAnimation = new AnimationFinishedSuccessView();
				}
				else
				{
					CompleteAnimation = new AnimationFinishedFailedView();
				}
			}

			switch (Parameter.FunctionType)
			{
				case WhatsAppFunctionType.Backup:
					TracingUserAction.Instance.SubmitAction(EventCategory.WAppBackup, EventAction.WAppBackupFinish,
						"Status: " + _res);
					SetBackupViewText();
					break;
				case WhatsAppFunctionType.Transfer:
					// Needs both SourceDevice and TargetDevice. If either is null this throws
					// before any text is set.
					TracingUserAction.Instance.SubmitAction(EventCategory.WAppTransfer, EventAction.WAppTransferFinish,
						"Source:" + Parameter.SourceDevice.Model + ";Target:" + Parameter.TargetDevice.Model +
						";Status: " + _res);
					// Hides the second button by default. SetTransferViewText turns it back on
					// only for a failure.
					ShowNoContent = false;
					SetTransferViewText();
					break;
				case WhatsAppFunctionType.Restore:
					// Restore tracing is submitted inside SetRestoreViewText because its payload
					// depends on IsToPc and IsPart.
					SetRestoreViewText();
					break;
			}
		}

		/// <summary>
		/// Transfer has no case, so back does nothing on a transfer result.
		/// </summary>
		public override void OnGoBackEvent()
		{
			switch (Parameter.FunctionType)
			{
				case WhatsAppFunctionType.Backup:
					RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
						NavigationName.WhatsAppFunctionHost);
					break;
				case WhatsAppFunctionType.Restore:
					RequestNavigate(ModuleCommandName.DataManager_SwitchFunction,
						NavigationName.WhatsAppFunctionHost);
					break;
			}
		}

		public void SetBackupViewText()
		{
			// Backup always shows both buttons: a view button on success and a feedback button on
			// failure.
			ShowNoContent = true;
			if (Parameter.IsTransferSuccess)
			{
				CompleteTitle = GetResourceValue("WhatsApp_BackUp_Complete");
				CompleteTip = GetResourceValue("WhatsApp_BackUp_Tip");
				YesConnect = GetResourceValue("OK_Tip");
				NoContent = GetResourceValue("Button_View");
			}
			else
			{
				CompleteTitle = GetResourceValue("WhasApp_Backup_Completed_Failed");
				CompleteTip = GetResourceValue("WhasApp_Backup_Completed_Failed_Tip");
				YesConnect = GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
				NoContent = GetResourceValue("Button_Feedback");
			}
		}

		public void SetRestoreViewText()
		{
			// To-PC restores have their own tracing and texts, and nothing below runs for them.
			if (Parameter.IsToPc)
			{
				SetToPcViewText();
				return;
			}

			// For a partial restore the event depends on the category of the first TransferData
			// entry. Categories other than the two listed submit no event.
			if (Parameter.IsPart)
			{
				var first = Parameter.TransferData.FirstOrDefault();
				var category = first.Key;

				switch (category)
				{
					case DataCategory.WhatsAppAttachment:
						TracingUserAction.Instance.SubmitAction(EventCategory.WAppRestore, EventAction.WAppRestoreChat,
							$"Count:{ResultDataManager.Instance.SuccessCount};Status:{_res}");
						break;
					case DataCategory.WhatsAppMessageAttachment:
						TracingUserAction.Instance.SubmitAction(EventCategory.WAppRestore, EventAction.WAppRestoreMedia,
							$"Count:{ResultDataManager.Instance.SuccessCount};Status:{_res}");
						break;
				}
			}
			else
			{
				TracingUserAction.Instance.SubmitAction(EventCategory.WAppRestore, EventAction.WAppRestoreFinish,
					"Status:" + _res);
			}

			// 恢复
			if (Parameter.IsTransferSuccess)
			{
				// A full on-device restore shows only the OK button. A partial one also shows a
				// Complete button.
				ShowNoContent = false;
				CompleteTitle = GetResourceValue("WhasApp_Restore_Completed_Success");
				// The success count is passed as the first format argument of the localized tip.
				CompleteTip = string.Format(GetResourceValue("WhasApp_Restore_Completed_Success_Tip"),
					ResultDataManager.Instance.SuccessCount);
				YesConnect = GetResourceValue("OK_Tip");

				if (Parameter.IsPart)
				{
					ShowNoContent = true;
					NoContent = GetResourceValue("DM_TransmissionComplete_Button_Complete");
				}
			}
			else
			{
				ShowNoContent = true;
				CompleteTitle = GetResourceValue("WhasApp_Restore_Completed_Failed");
				CompleteTip = GetResourceValue("WhasApp_Restore_Completed_Failed_Tip");
				YesConnect = GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
				NoContent = GetResourceValue("Button_Feedback");
			}
		}

		private void SetToPcViewText()
		{
			// The category of the first TransferData entry selects the tracing action. Message and
			// attachment exports also report the configured export format in upper case.
			var first = Parameter.TransferData.FirstOrDefault();
			var category = first.Key;

			switch (category)
			{
				case DataCategory.WhatsAppMessageAttachment:
					TracingUserAction.Instance.SubmitAction(EventCategory.WAppRestoreToPC, EventAction.WAppRestoreToPCMedia,
						$"Count:{ResultDataManager.Instance.SuccessCount};Status:{_res}");
					break;
				case DataCategory.WhatsAppMessage:
					var type = ConfigTool.Instance.GetExportFormat(CSecondNodeKey.whatsappFileFormat).ToString().ToUpper();

					TracingUserAction.Instance.SubmitAction(EventCategory.WAppRestoreToPC, EventAction.WAppRestoreToPCMedia,
						$"Count:{ResultDataManager.Instance.SuccessCount};Type:{type};Status:{_res}");
					break;
				case DataCategory.WhatsAppAttachment:
					var format = ConfigTool.Instance.GetExportFormat(CSecondNodeKey.WAppAttach).ToString().ToUpper();

					TracingUserAction.Instance.SubmitAction(EventCategory.WAppRestoreToPC, EventAction.WAppRestoreToPCFile,
						$"Count:{ResultDataManager.Instance.SuccessCount};Type:{format};Status:{_res}");
					break;
			}

			ShowNoContent = true;
			// Success with FailedCount above zero is treated as partial success. The else branch
			// covers a run that failed as a whole.
			if (Parameter.IsTransferSuccess)
			{
				if (FailedCount > 0)
				{
					// 部分成功
					CompleteTitle = GetResourceValue("DM_TransmissionComplete_Title_Failed");
					string res = "";
					// Picks singular or plural wording. SuccessCount 1 with FailedCount 1 uses the
					// 11 key, and SuccessCount 1 with FailedCount 3 uses 12. SuccessCount 5 with
					// FailedCount 1 uses 21, and 5 with 3 uses 22. A SuccessCount of 0 also takes
					// this first branch.
					if (SuccessCount <= 1)
					{
						if (FailedCount == 1)
						{
							res = "DM_TransmissionComplete_Tip_PartialSuccess11";
						}
						else
						{
							res = "DM_TransmissionComplete_Tip_PartialSuccess12";
						}
					}
					else
					{
						if (FailedCount == 1)
						{
							res = "DM_TransmissionComplete_Tip_PartialSuccess21";
						}
						else
						{
							res = "DM_TransmissionComplete_Tip_PartialSuccess22";
						}
					}

					// A clickable tip that opens the failed items is built only when
					// ResultDataManager holds result entries; otherwise a plain failure tip is
					// shown. The text gets the success count, then the failure count.
					if (ResultDataManager.Instance.ResultList.Count > 0)
					{
						DelegateCommand clickCommand = new DelegateCommand(OnViewFailedItems);
						var text = string.Format(GetResourceValue(res), SuccessCount, FailedCount);
						CompleteTip = UITool.CreateClickTextBlock(text, GetBrushValue("Brush_Foreground_Explian"),
							"XXXX", GetResourceValue("DM_TransmissionComplete_Button_ViewFailedItem"), clickCommand,
							"StyleFontButton", new Thickness(0));
					}
					else
					{
						CompleteTip = GetResourceValue("WhatsApp_Transfer_Finished_Tip_Failed");
					}

					YesConnect = GetResourceValue("DM_TransmissionComplete_Button_ViewFile");
					NoContent = GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
				}
				else
				{
					CompleteTitle = GetResourceValue("DM_TransmissionComplete_Title_Success");
					// The plural key is used only above one, so a count of 0 or 1 gets the
					// singular text.
					CompleteTip = string.Format(GetResourceValue(
						SuccessCount > 1 ? "DM_TransmissionComplete_Tip_Success1" : "DM_TransmissionComplete_Tip_Success"), SuccessCount);
					YesConnect = GetResourceValue("DM_TransmissionComplete_Button_ViewFile");
					NoContent = GetResourceValue("DM_TransmissionComplete_Button_Complete");
				}
			}
			else
			{
				// A full failure shows only the first button, overriding the ShowNoContent value
				// set above.
				ShowNoContent = false;
				CompleteTitle = GetResourceValue("DM_TransmissionComplete_Title_Failed");

                if (ResultDataManager.Instance.ResultList.Count > 0)
                {
                    // FailedCount 1 gives the singular tip, and 2 or more gives the plural.
                    var text = string.Format(GetResourceValue(
                        FailedCount > 1 ? "DM_TransmissionComplete_Tip_Failed1" : "DM_TransmissionComplete_Tip_Failed"), FailedCount);
                    DelegateCommand clickCommand = new DelegateCommand(OnViewFailedItems);
                    CompleteTip = UITool.CreateClickTextBlock(text, GetBrushValue("Brush_Foreground_Explian"),
                        "XXXX", GetResourceValue("SDCardRecvoer_Finished_PartialSuccess_Button_ViewItem"), clickCommand,
                        "StyleFontButton", new Thickness(0));
                }
                else
                {
                    CompleteTip = GetResourceValue("WhatsApp_Transfer_Finished_Tip_Failed");
                }

				YesConnect = GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
				NoContent = GetResourceValue("DM_TransmissionComplete_Button_Complete");
			}
		}

		private void SetTransferViewText()
		{
			// The success branch leaves ShowNoContent as OnNavigatedTo set it, false, so only OK
			// is shown.
			if (Parameter.IsTransferSuccess)
			{
				CompleteTitle = GetResourceValue("WhatsApp_Transfer_Finished_Title_Success");
				CompleteTip = string.Format(GetResourceValue("WhatsApp_Transfer_Finished_Tip_Success"), ResultDataManager.Instance.SuccessCount);
				YesConnect = GetResourceValue("OK_Tip");
			}
			else
			{
				ShowNoContent = true;
				CompleteTitle = GetResourceValue("WhatsApp_Transfer_Finished_Title_Failed");
				CompleteTip = string.Format(GetResourceValue("WhatsApp_Transfer_Finished_Tip_Failed"), ResultDataManager.Instance.FailedCount);
				YesConnect = GetResourceValue("DM_TransmissionComplete_Button_TryAgain");
				NoContent = GetResourceValue("Button_Feedback");
			}
		}

		/// <summary>
		/// Lets the clickable tip's DelegateCommand call the inherited OpenFailedReason.
		/// </summary>
		private void OnViewFailedItems()
		{
			OpenFailedReason();
		}
	}
}
