using CommonServiceLocator;
using Core.Google.Data;
using Core.Google.Data.Models.user;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Module.Extract.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Project;
using Project.Enums.Control;
using Project.Events;
using Project.Events.FunctionButton;
using Service.Google;
using Service.Google.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Utilities;
using Utilities.TWeb;
using Utilities.WPF.UI;

namespace Module.Extract.ViewModel.GoogleBackup.GoogleCloud
{
    /// <summary>
    /// Sign-in screen that logs the click and result, stores the account details on success and
    /// then moves on.
    /// </summary>
    public class GoogleCloudViewModel : ModuleBase
    {
        private ExtractModuleParameter extract;
        private readonly IGoogle _goolgeRetore;

        private TextBlock _notePrivacy;
        public TextBlock NotePrivacy
        {
            get { return _notePrivacy; }
            set { this.SetProperty(ref _notePrivacy, value); }
        }

        public DelegateCommand LoginGoogleCloudCommand { get; set; }
        public GoogleCloudViewModel()
        {
            this._goolgeRetore = ServiceLocator.Current.GetInstance<IGoogle>();
            this.LoginGoogleCloudCommand = new DelegateCommand(this.OnLoginCloud);
        }

        private void OnLoginCloud()
        {
            ModuleParameter.SubmitAction(EventAction.Click, TrackingLableType.LocalControl, "Click", extract.SelectedTypeString);
            // The unsubscribe before subscribing keeps one handler even when the button is clicked
            // again before a result arrives; without it each click would add another handler and
            // the result would navigate several times.
            _goolgeRetore.LoginGoogleEvent -= GoolgeRetore_LoginGoogleEvent;
            _goolgeRetore.LoginGoogleEvent += new TransferProgressEvent.LoginGoogleResultHandle(GoolgeRetore_LoginGoogleEvent);
            this._goolgeRetore.LoginGoogle();
        }

        private void GoolgeRetore_LoginGoogleEvent(bool msg, CloudLoginInfoModel cloudLoginInfoModel)
        {
            // The handler detaches itself so a later result, for example from another screen's
            // sign-in, no longer reaches this view model.
            _goolgeRetore.LoginGoogleEvent -= GoolgeRetore_LoginGoogleEvent;
            ModuleParameter.SubmitAction(EventAction.Result, TrackingLableType.PublicModule, msg ? "Successfully" : "Failure", extract.SelectedTypeString);
            if (msg)
            {
                // The parameter is re-read because the result can arrive after the screen was
                // navigated to again, so the account details land on the current module parameter.
                extract = (ExtractModuleParameter)ModuleParameter;
                extract.googleParameter.CloudInfo = cloudLoginInfoModel;
                // The account's WhatsApp backups are listed for the backup list, signed in with
                // the sign-in's token in place of a password.
                extract.googleParameter.Account = cloudLoginInfoModel.Email;
                extract.googleParameter.Password = cloudLoginInfoModel.GoogleID;
                extract.googleParameter.IsLogin = true;
                extract.googleParameter.WhatAppData = null;
                Action<List<InfoModel>> listed = backups => extract.googleParameter.WhatAppData = backups;
                _goolgeRetore.WhatsappBackupResultEvent += listed;
                _goolgeRetore.WhatsAppBackupLogin(cloudLoginInfoModel.Email, cloudLoginInfoModel.GoogleID);
                _goolgeRetore.WhatsappBackupResultEvent -= listed;
                RequestNavigate("Extract_SwitchFunction", NavigationName.GoogleCloudSwitchPanel);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // This cast assumes the module parameter is always an ExtractModuleParameter; the
            // click and result logging rely on it being set here first.
            extract = (ExtractModuleParameter)ModuleParameter;
            extract.NavigationBarVM.IsBackButtonEnabled = true;
            this.GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            extract.NavigationBarVM.IsShowBackButton = true;
            // The back flag is cleared on every arrival so the next screen does not see a stale
            // return.
            extract.googleParameter.isBack = false;
            NotePrivacy = UITool.CreateClickTextBlock(GetResourceValue("Extract_GoogleCloud_Login_Note"), GetBrushValue("Brush_Foreground_Warning"),
                  "XXXX", GetResourceValue("Extract_GoogleCloud_Login_Guider"),
                  new DelegateCommand(() =>
                  {
                      WebTool.OpenWebPage(GetResourceValue("URL_GoogleLogin_PrivacyPolicy"));
                  }), "StyleWraningClick");
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate("Extract_SwitchFunction", NavigationName.GoogleCloudSelectTypePanel);
            base.OnGoBackEvent();
        }
    }
}
