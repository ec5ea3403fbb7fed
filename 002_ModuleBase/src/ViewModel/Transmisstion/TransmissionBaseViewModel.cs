using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Prism.Commands;

namespace Module.Base.ViewModel.Transmisstion
{
    /// <summary>
    /// Base of the transfer pages: title, tips, warning, animation and progress shown while a
    /// transfer runs, and the stop button. Subclasses run the transfer in StartTransfer and stop it
    /// in OnCommandStop.
    /// </summary>
    public abstract class TransmissionBaseViewModel : ModuleBase
    {
        private string transmissionTitle;
        private string transmissionTip;
        private string transmissionWarning;
        private string transmissionProgressTip;
        private double transmissionProgress;
        private object transmissionAnimation;
        private bool isWaittingAnimation;
        private bool isShowStopButton;

        protected TransmissionBaseViewModel()
        {
            CommandStop = new DelegateCommand(OnCommandStop);
        }

        /// <summary>
        /// For a transfer run inside another page: it works on that page's module parameter.
        /// </summary>
        protected TransmissionBaseViewModel(ModuleParameterBase parameter) : this()
        {
            ModuleParameter = parameter;
        }

        public string TransmissionTitle
        {
            get { return transmissionTitle; }
            set { SetProperty(ref transmissionTitle, value); }
        }

        public string TransmissionTip
        {
            get { return transmissionTip; }
            set { SetProperty(ref transmissionTip, value); }
        }

        public string TransmissionWarning
        {
            get { return transmissionWarning; }
            set { SetProperty(ref transmissionWarning, value); }
        }

        public string TransmissionProgressTip
        {
            get { return transmissionProgressTip; }
            set { SetProperty(ref transmissionProgressTip, value); }
        }

        /// <summary>
        /// Progress in percent, 0 to 100.
        /// </summary>
        public double TransmissionProgress
        {
            get { return transmissionProgress; }
            set { SetProperty(ref transmissionProgress, value); }
        }

        /// <summary>
        /// The animation view shown above the progress.
        /// </summary>
        public object TransmissionAnimation
        {
            get { return transmissionAnimation; }
            set { SetProperty(ref transmissionAnimation, value); }
        }

        /// <summary>
        /// True while the progress is not known yet (a waiting animation instead of the bar).
        /// </summary>
        public bool IsWaittingAnimation
        {
            get { return isWaittingAnimation; }
            set { SetProperty(ref isWaittingAnimation, value); }
        }

        public bool IsShowStopButton
        {
            get { return isShowStopButton; }
            set { SetProperty(ref isShowStopButton, value); }
        }

        public DelegateCommand CommandStop { get; }

        /// <summary>
        /// Runs the transfer; called by the page, mostly on a worker thread.
        /// </summary>
        public virtual void StartTransfer()
        {
        }

        /// <summary>
        /// The stop button was pressed.
        /// </summary>
        public virtual void OnCommandStop()
        {
        }
    }
}
