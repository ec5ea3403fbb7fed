/*
 * Home screen of the WhatsApp module. Each navigation here starts a fresh
 * WhatsAppManagerParameter. Each of the three commands records the chosen flow in it, submits a
 * click event, disables the function buttons and navigates to that flow's first view. Later
 * screens, such as the completion view, read the same parameter object.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Module.DeviceManager.Model;
using Prism.Commands;
using Project.Enums.Control;
using Project.Events.FunctionButton;
using Service.Apple;

namespace Module.DeviceManager.ViewModel.WhatsAppManager
{
	public class WhatsAppManagerHomeViewModel : ModuleBase
	{
		private WhatsAppManagerParameter Parameter;

		public DelegateCommand<object> BackupCommand { get; set; }

		public DelegateCommand<object> TransferCommand { get; set; }

		public DelegateCommand RestroeCommand { get; set; }

		public WhatsAppManagerHomeViewModel()
		{
			BackupCommand = new DelegateCommand<object>(OnBackup);
			TransferCommand = new DelegateCommand<object>(OnTransfer);
			RestroeCommand = new DelegateCommand(OnRestore);
		}

		public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			TracingUserAction.Instance.SubmitAction(EventCategory.WAppHome, EventAction.WAppHomeShow, "");

			// Home is the root of this module, so back is hidden and home is enabled.
			ModuleParameter.NavigationBarVM.IsShowBackButton = false;
			ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
			ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;

			// The back handler is attached to the current parameter before it is replaced below.
			// The new parameter copies only NavigationBarVM.
			ModuleParameter.GoBackEvent = OnCommandBack;

			ModuleParameter = new WhatsAppManagerParameter()
			{
				NavigationBarVM = ModuleParameter.NavigationBarVM
			};
			
			// Registering the new object as the navigation parameter hands it to the next views,
			// so values from an earlier run start over at their defaults.
			AddNavigateParameter(NavigationParameter.Param, ModuleParameter);

			Parameter = ModuleParameter as WhatsAppManagerParameter;

			// Enabled here and disabled by each command before navigating away.
			GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
		}

		private void OnRestore()
		{
			Parameter.FunctionType = WhatsAppFunctionType.Restore;
			Parameter.IsToPc = false;
			Parameter.TraceParameter = "Restore WhatsApp";
			TracingUserAction.Instance.SubmitAction(EventCategory.WAppHome, EventAction.WAppHomeClick, "From: Restore WhatsApp");
			GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
			RequestNavigate(ModuleCommandName.DataManager_SwitchFunction, NavigationName.WhatsAppRestore);
		}

		private void OnTransfer(object type)
		{
			// The command argument is ignored. The transfer type comes from whether Apple
			// connection is supported.
			if (AppleConnection.IsSupportAppleConnection)
			{
				Parameter.TransferType = EnumTransferType.ModuleClick;
			}
			else
			{
				Parameter.TransferType = EnumTransferType.Cable;
			}

			Parameter.FunctionType = WhatsAppFunctionType.Transfer;
			Parameter.IsToPc = false;
			Parameter.TraceParameter = "WhatsApp to Device";
			TracingUserAction.Instance.SubmitAction(EventCategory.WAppHome, EventAction.WAppHomeClick, "From: WhatsApp to Device");
			GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
			RequestNavigate(ModuleCommandName.DataManager_SwitchFunction, NavigationName.DeviceManager_WhatsApp_NotConnectView);
		}

		private void OnBackup(object type)
		{
			// Unboxing cast: the command parameter must be a boxed EnumTransferType, or this
			// throws.
			Parameter.TransferType = (EnumTransferType) type;
			Parameter.FunctionType = WhatsAppFunctionType.Backup;
			Parameter.IsToPc = false;
			Parameter.TraceParameter = "Back Up WhatsApp";
			TracingUserAction.Instance.SubmitAction(EventCategory.WAppHome, EventAction.WAppHomeClick, "From: Back Up WhatsApp");
			GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
			// Backup and transfer both start at the not-connected device view, while restore goes
			// straight to the restore view.
			RequestNavigate(ModuleCommandName.DataManager_SwitchFunction, NavigationName.DeviceManager_WhatsApp_NotConnectView);
		}

		private void OnCommandBack()
		{
			// Forwards to whatever parameter object ModuleParameter holds at the time back is
			// pressed.
			ModuleParameter.OnGoBackEvent();
		}
	}
}
