/*
 * Base view model for the recovery-mode guide. It shows step-by-step guide content in a region and
 * lets the user switch between button layouts before going on. On navigation it reads the guide
 * parameter, picks the help text from the current module, and asks the subclass for the region
 * name through SetRecoveryGuideStep. The loaded and guide-change commands both go through
 * GoToGuideStep, which stores the chosen layout and navigates the step view into that region. The
 * OK command then hands that stored layout to the subclass's NextPage.
 */
using Module.Base.Enums;
using Module.Base.Model.Other.EntityModel;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Project.Enums.Control;
using Prism.Commands;
using Prism.Regions;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    public abstract class EnterRecoveryViewModel : GuideViewModelBase
    {

        public DelegateCommand CommandLoaded { get; }
        
        public DelegateCommand CommandOk { get; }
        
        public DelegateCommand<string> GuideChangeCommand { get; }

        public DelegateCommand CommandHelp { get; set; }


        private string recoeryContent;

        public string RecoeryContent
        {
            get { return recoeryContent; }
            set
            {
                this.SetProperty(ref this.recoeryContent, value);
            }
        }

        private bool isSamsung;
        public bool IsSamsung
        {
            get { return isSamsung; }
            set
            {
                this.SetProperty(ref this.isSamsung, value);
            }
        }

        /// <summary>
        /// This flag is copied into every step parameter that GoToGuideStep builds. It is protected
        /// so derived classes can change it, and otherwise it stays false.
        /// </summary>
        protected bool IsExtractModule = false;

        /// <summary>
        /// Holds the layout last sent to the step view. It starts at the enum's default value, so
        /// the first load uses that value until a guide change replaces it.
        /// </summary>
        private OperateEnum _operateEnum;

        private string _helpButtonText;
        public string HelpButtonText
        {
            get { return _helpButtonText; }
            set { SetProperty(ref _helpButtonText, value); }
        }

        private bool _isNomalFeedBack = true;

        /// <summary>
        /// 跳转下个界面修复或切换机型等。
        /// </summary>
        /// <param name="operateEnum"></param>
        public abstract void NextPage(OperateEnum operateEnum);


        /// <summary>
        /// 设置界面视图（WithHome，WithoutHome）
        /// </summary>
        /// <returns></returns>
        public abstract string SetRecoveryGuideStep();

        public EnterRecoveryViewModel()
        {
            CommandLoaded = new DelegateCommand(OnCommandLoaded);
            CommandOk = new DelegateCommand(OnCommandOk);
            GuideChangeCommand = new DelegateCommand<string>(OnGuideChange);
            CommandHelp = new DelegateCommand(OnCommandHelp);
        }

        private void OnCommandHelp()
        {
            OpenSupportDialogWindow();
        }

        private void OnCommandLoaded()
        {
            // Sends the stored layout again, so reloading the view shows the last choice instead
            // of resetting it.
            GoToGuideStep(_operateEnum);
        }

        private void OnGuideChange(string obj)
        {
            // "WithoutHomeButton" and "WithBixbyHomeButton" each map to their own value. Every
            // other string, including "WithHomeButton" or null, falls through to the with-home
            // value.
            var operateEnum = obj == "WithoutHomeButton" ? OperateEnum.Samsung_Without_Home :
                              obj == "WithBixbyHomeButton" ? OperateEnum.Samsung_With_Bixby_Home :
                                                             OperateEnum.Samsung_With_Home;
            GoToGuideStep(operateEnum);
        }

        private void GoToGuideStep(OperateEnum operateEnum)
        {
            _operateEnum = operateEnum;
            // Brand and the previous view and region are copied from the incoming GuideParameter,
            // so the step view gets the same back target this guide was given.
            AddNavigateParameter(NavigationParameter.GuideParameter,
                new StepGuideParameter()
                {
                    GuideEnum = GuideEnum.Recovery,
                    OperateEnum = operateEnum,
                    IsExtractModule = IsExtractModule,
                    BrandEnum = base.GuideParameter.BrandEnum,
                    PreNavigationName = GuideParameter.PreViewName,
                    PreRegionName = GuideParameter.PreRegionName
                });
            // RecoeryContent is set in OnNavigatedTo from SetRecoveryGuideStep and names the
            // region that receives the step view.
            RequestNavigate(RecoeryContent, NavigationName.GuideStepView);
        }

        private void OnCommandOk()
        {
            // Passes the layout last shown, so the subclass goes on with the variant the user saw.
            NextPage(_operateEnum);
        }
        private void OnCommandCancel()
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // This call runs first because it fills GuideParameter, and the brand check below
            // reads it.
            base.OnNavigatedTo(navigationContext);
            //进入引导界面，返回按钮应该是可用的。
            if (CurrentModuleName == NavigationName.EmergencyAssistanceModule)
            {
                // The current module decides the help button label, and _isNomalFeedBack records
                // the same choice.
                _isNomalFeedBack = false;
                HelpButtonText = GetResourceValue("EmergencyAssistance_Problems_Process_Touch");
            }
            else
            {
                _isNomalFeedBack = true;
                HelpButtonText = GetResourceValue("Repair_Recovery_Guide_Feedback");
            }
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            RecoeryContent = SetRecoveryGuideStep();
            // True only for that one brand value and false for all others.
            IsSamsung = GuideParameter.BrandEnum == BrandEnum.Samsung;
        }

        public override void OnGoBackEvent()
        {
            OnBack();
        }
        
    }
}
