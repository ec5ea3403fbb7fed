/*
 * Progress dialog that runs an operation callback on a task while a timer moves a simulated
 * progress value from 0 to 100. Begin starts the timer at a random interval before the task
 * starts, and when the operation returns the timer speeds up to 10 ms ticks. Once progress passes
 * 100 or the user cancels, progress is held at 100 and the dialog closes with the operation's
 * result, but only after the operation has returned or a cancel has set _isFunctionReturned. The
 * timer, the task and the cancel command share the three flags, and the timer is disposed when the
 * dialog closes.
 */
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Threading;
using System.Threading.Tasks;
using Utilities.ThreadInvoke;

namespace Module.DeviceManager.ViewModel.DeviceManager.Window
{
    internal class OperationWaittingViewModel : DialogWindowBase
    {
        private Timer _timer;
        /// <summary>
        /// Set only by OnCancel; it stops the speed-up and makes the next tick close the dialog.
        /// </summary>
        private bool _isCanceled = false;
        /// <summary>
        /// The operation's result, which stays false until the operation returns true.
        /// </summary>
        private bool _functionResult = false;
        private bool _isFunctionReturned = false;
        private double operationProgress;
        public double OperationProgress
        {
            get { return operationProgress; }
            set
            {
                SetProperty(ref operationProgress, value);
            }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }
        private bool isEnabled = true;
        public DelegateCommand CommandCancel { get; set; }
        public OperationWaittingViewModel()
        {
            this.CommandCancel = new DelegateCommand(OnCancel);
        }
        private void OnCancel()
        {
            // Setting both flags makes the next tick close with _functionResult as it stands,
            // which is false unless the operation already returned true.
            _isCanceled = true;
            _isFunctionReturned = true;
        }
        public override void DialogOpened(IDialogParameters parameters)
        {
            this.OperationProgress = 0;
            base.DialogOpened(parameters);
            // Starts the timer before the operation begins, so progress moves even while the
            // operation is blocking.
            Begin();
            Func<object, object, bool> func = GetDialogParameterValue<System.Func<object, object, bool>>(parameters, Project.Enums.Control.DialogWindowParameter.Operation);
            var par1 = GetDialogParameterValue<object>(parameters, Project.Enums.Control.DialogWindowParameter.Operation_Par1);
            var par2 = GetDialogParameterValue<object>(parameters, Project.Enums.Control.DialogWindowParameter.Operation_Par2);
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                // A missing operation counts as false.
                _functionResult = func?.Invoke(par1, par2) == true;
                _isFunctionReturned = true;
                // After a cancel the tick rate is left as it is, since the next tick closes the
                // dialog anyway.
                if (!_isCanceled)
                {
                    _timer.Change(0, 10);
                }
            }, 0, TaskCreationOptions.None, () =>
            {
                // If the task fails, the dialog closes with false.
                this.WriteWarning("operation waitting window error");
                this.CloseDialog(false);
            });
        }
        private void Begin()
        {
            var random = new System.Random();
            // Random.Next(30, 100) gives 30 to 99 ms, so at 50 ms progress passes 100 after about
            // 5 seconds.
            int interval = random.Next(30, 100);

            _timer = new System.Threading.Timer(OnTimer);
            _timer.Change(0, interval);
        }
        private void OnTimer(object state)
        {
            // Once progress passes 100 it is reset to 100 on each tick, so it climbs to 101 and
            // drops back to 100 until the operation returns.
            OperationProgress++;
            if (_isCanceled || OperationProgress > 100)
            {
                OperationProgress = 100;
                if (_isFunctionReturned)
                {
                    this.CloseDialog(_functionResult);
                }
            }
        }
        public override void DialogClosed()
        {
            // Stops further ticks, so the closed dialog is not closed again.
            _timer?.Dispose();
            base.DialogClosed();
        }
    }
}
