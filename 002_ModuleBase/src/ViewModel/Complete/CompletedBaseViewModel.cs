using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using System.Web;
using Project.Events.EnableChanged;
using Utilities;
using Utilities.AppTool;
using Utilities.TWeb;
using Utilities.WPF.UI;

namespace Module.Base.ViewModel.Complete
{
    /// <summary>
    /// Base for the transfer result screen. Subclasses supply the left and right button actions,
    /// and the counts are read from ResultDataManager each time the screen is navigated to.
    /// </summary>
    public abstract class CompletedBaseViewModel : ModuleBase
    {
        /// <summary>
        /// complete page title
        /// </summary>
        private string completeTitle;

        /// <summary>
        /// complete page tip
        /// </summary>
        private object completeTip;

        /// <summary>
        /// Left button content
        /// </summary>
        private string yesConnect;

        /// <summary>
        /// right button content
        /// </summary>
        private string noContent;

        private string errorTipContent;

        private bool showErrorTip;

        private object completeAnimation;

        private bool _showNoContent = true;

        private bool leftLoading;

        private bool _showShareContent;


        #region Propertise

        /// <summary>
        /// 操作总数
        /// </summary>
        public double TotalCount { get; private set; }

        /// <summary>
        /// 完成成功数量
        /// </summary>
        public double SuccessCount { get; private set; }

        /// <summary>
        /// 完成失败数量
        /// </summary>
        public double FailedCount { get; private set; }

        /// <summary>
        /// 完成界面标题
        /// </summary>
        public string CompleteTitle
        {
            get { return completeTitle; }
            set
            {
                SetProperty(ref completeTitle, value);
            }
        }

        /// <summary>
        /// 完成界面提示数据
        /// </summary>
        public object CompleteTip
        {
            get { return completeTip; }
            set
            {
                // A plain string is wrapped in a wrapping TextBlock with the explanation brush.
                // Any other object, such as a ready-made element, is stored as given.
                if (value is string)
                {
                    value = UITool.CreateTextBlock((string)value, GetBrushValue("Brush_Foreground_Explian"), true);
                }
                SetProperty(ref completeTip, value);
            }
        }

        /// <summary>
        /// 左按钮名称
        /// </summary>
        public string YesConnect
        {
            get { return yesConnect; }
            set
            {
                SetProperty(ref yesConnect, value);
            }
        }

        /// <summary>
        /// 右按钮名称
        /// </summary>
        public string NoContent
        {
            get { return noContent; }
            set
            {
                SetProperty(ref noContent, value);
            }
        }

        /// <summary>
        /// 是否显示右按钮
        /// </summary>
        public bool ShowNoContent
        {
            get { return _showNoContent; }
            set
            {
                SetProperty(ref _showNoContent, value);
            }
        }

        /// <summary>
        /// 错误提示内容
        /// </summary>
        public string ErrorTipContent
        {
            get { return errorTipContent; }
            set
            {
                SetProperty(ref errorTipContent, value);
            }
        }

        /// <summary>
        /// 是否展现错误提示内容
        /// </summary>
        public bool ShowErrorTip
        {
            get { return showErrorTip; }
            set
            {
                SetProperty(ref showErrorTip, value);
            }
        }

        /// <summary>
        /// 完成时是否展现动画
        /// </summary>
        public object CompleteAnimation
        {
            get { return completeAnimation; }
            set
            {
                SetProperty(ref completeAnimation, value);
            }
        }

        /// <summary>
        /// 完成界面左侧为圆圈
        /// </summary>
        public bool LeftLoading
        {
            get { return leftLoading; }
            set
            {
                SetProperty(ref leftLoading, value);
            }
        }

        /// <summary>
        /// show or hide the share area in base page
        /// </summary>
        public bool ShowShareContent
        {
            get { return _showShareContent; }
            set { SetProperty(ref _showShareContent, value); }
        }
        #endregion

        /// <summary>
        /// Init commands
        /// </summary>
        public CompletedBaseViewModel()
        {
            CommandYes = new DelegateCommand(OnCommandLeftButton);
            CommandNo = new DelegateCommand(OnCommandRightButton);
            CommandHelp = new DelegateCommand(OnCommandHelp);
            CommandFacebookShare = new DelegateCommand(OnCommandFacebookShare); //the Commands for face book share button
            CommandTwitterShare = new DelegateCommand(OnCommandTwitterShare); //the Commands for twitter share button 
        }

        /// <summary>
        /// if the error page do not have function(retry), need to open the support window when saying, not run this code;
        /// if the error page(window) has other function(like retry), and have the risk to success, need to open the support window when saying, need to run this code;
        /// </summary>
        public virtual void OnCommandHelp()
        {
            string chatFromTitle = "";
            // Only modules for which IsAddSupportWindowFailedTrack returns true tag the support
            // chat as coming from a failed function.
            if (IsAddSupportWindowFailedTrack())
            {
                chatFromTitle = "From:Function Failed";
            }
            OpenSupportDialogWindow(0, true, chatFromTitle);
        }

        //Share
        protected virtual void OnCommandFacebookShare()
        {
            WebTool.OpenWebPage(string.Format("https://www.facebook.com/sharer.php?u={0}", GetResourceValue("DK_Facebook_URL")));
        }

        protected virtual void OnCommandTwitterShare()
        {
            // The tweet text is URL-encoded so spaces and symbols in the resource survive the
            // query string.
            string txt = HttpUtility.UrlEncode(GetResourceValue("DK_Twitter_Text"));
            WebTool.OpenWebPage(string.Format("http://twitter.com/intent/tweet?&text={0}&url={1}", txt, GetResourceValue("DK_Twitter_URL")));
        }
        #region Function

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // On arrival the navigation bar is re-enabled, along with its home and back buttons
            // below.
            this.GetEvent<EnableChangedPublishEvent>().Publish(new EnableChangedModel() { ChangedType = EnableChangedType.NavigationbarEvent, IsEnable = true });
            base.OnNavigatedTo(navigationContext);
            ShowShareContent = false;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            if (ModuleParameter.IsTransferSuccess)
            {
                CompleteAnimation = new AnimationFinishedSuccessView();
            }
            else
            {
                CompleteAnimation = new AnimationFinishedFailedView();
            }

            TotalCount = ResultDataManager.Instance.TotalCount;

            SuccessCount = ResultDataManager.Instance.SuccessCount;
            FailedCount = ResultDataManager.Instance.FailedCount;

            // This logs the raw counts from ResultDataManager before FailedCount is recomputed
            // below.
            WriteInfo(string.Format("transfer complete: {0}, total count({1}), success count({2}), failed count({3})", ModuleParameter.IsTransferSuccess, TotalCount, SuccessCount, FailedCount));

            // The failed count shown is derived rather than read. Total 10 and success 7 gives 3.
            // Total 5 and success 8 gives 0, not -3.
            FailedCount = System.Math.Max(TotalCount - SuccessCount, 0);

            // A skipped transfer shows no failures, whatever the counts say.
            if (ModuleParameter.IsTransferSkiped)
            {
                FailedCount = 0;
            }

            //if group whatsapp transfer, but no one transfer success, the module is transfer fail.
            if (CurrentModuleName == NavigationName.WhatsAppGroupTransfer && ModuleParameter.IsTransferSuccess && SuccessCount == 0)
            {
                ModuleParameter.IsTransferSuccess = false;
                CompleteAnimation = new AnimationFinishedFailedView();
            }
            // This runs after the group override above, so a group transfer with zero successes
            // also gets the delayed support prompt.
            switch (CurrentModuleName)
            {
                case NavigationName.WhatsAppGroupTransfer:
                case NavigationName.PhoneSwitch:
                case NavigationName.DataErasePro:
                    if (!ModuleParameter.IsTransferSuccess)
                    {
                        //when transfer fails, open the support window after 3s
                        TimerCenter.Instance.StartTimer("Module_Recover_Complete", 3, OnTimerCallBack);
                    }
                    break;
            }

            // Attached on every visit. It is detached by the handler itself and in
            // OnNavigatedFrom, so it does not pile up across visits.
            ModuleParameter.RequestCanGoHomeEvent += ModuleParameter_RequestCanGoHomeEvent;
        }

        /// <summary>
        /// stop the support window timer when going home.
        /// </summary>
        /// <returns></returns>
        bool ModuleParameter_RequestCanGoHomeEvent()
        {
            ModuleParameter.RequestCanGoHomeEvent -= ModuleParameter_RequestCanGoHomeEvent;
            TimerCenter.Instance.StopTimer("Module_Recover_Complete");
            return true;
        }

        /// <summary>
        /// open the support window after transfer fail.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTimerCallBack(object sender, System.EventArgs e)
        {
            // The timer is stopped first so the support window opens once, not on every tick.
            TimerCenter.Instance.StopTimer("Module_Recover_Complete");
            string chatFromTitle = "";
            if (IsAddSupportWindowFailedTrack())
            {
                chatFromTitle = "From:Function Failed";
            }
            OpenSupportDialogWindow(0, true, chatFromTitle);
        }

        /// <summary>
        /// Only DataErasePro and PhoneSwitch tag the chat as failed. A failed WhatsAppGroupTransfer
        /// opens the support window untagged unless a subclass overrides this.
        /// </summary>
        public virtual bool IsAddSupportWindowFailedTrack()
        {
            if (CurrentModuleName == NavigationName.DataErasePro || CurrentModuleName == NavigationName.PhoneSwitch)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The recorded results are cleared on leaving, so the next result screen reads new
            // counts.
            ResultDataManager.ClearRecord();
            ModuleParameter.RequestCanGoHomeEvent -= ModuleParameter_RequestCanGoHomeEvent;
            // Stopping the timer here keeps a pending support prompt from opening after the user
            // has left this screen.
            TimerCenter.Instance.StopTimer("Module_Recover_Complete");
            base.OnNavigatedFrom(navigationContext);
        }
        #endregion

        #region  Commands
        /// <summary>
        /// Left button logic
        /// </summary>
        public abstract void OnCommandLeftButton();

        /// <summary>
        /// Right button logic
        /// </summary>
        public abstract void OnCommandRightButton();

        /// <summary>
        /// Left button command
        /// </summary>
        public DelegateCommand CommandYes { get; set; }

        /// <summary>
        /// right button command
        /// </summary>
        public DelegateCommand CommandNo { get; set; }

        /// <summary>
        /// help command
        /// </summary>
        public DelegateCommand CommandHelp { get; set; }

        //share command
        public DelegateCommand CommandFacebookShare { get; set; }

        public DelegateCommand CommandTwitterShare { get; set; }
        #endregion

        protected void OpenFailedReason()
        {
            OpenDialogWindow(DialogWindowName.CheckReasonView, "", true);

        }
    }
}
