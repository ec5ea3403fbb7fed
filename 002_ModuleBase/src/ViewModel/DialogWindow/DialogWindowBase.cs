/*
 * Base view model for Prism dialogs. It implements IDialogAware by handing CanCloseDialog,
 * OnDialogOpened and OnDialogClosed to virtual hooks that subclasses override, and it adds
 * bindable chrome settings for the window. On open it reads the dialog's Guid parameter and
 * subscribes to the shared DialogWindowTool close broadcast, so other code can close this dialog
 * by naming that Guid; on close it unsubscribes. Subclasses end the dialog through CloseDialog,
 * which raises RequestClose on the UI thread with OK or Cancel and an optional payload.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Module.Base.ViewModel;
using Prism.Commands;
using Utilities;

namespace Module.Base.ViewModel.DialogWindow
{
    public class DialogWindowBase : ViewModelBase, IDialogAware
    {
        //窗口物流需求是否显示界面标题栏visible: 拥有标题栏 collapsed: 无标题栏,右上角出不拥有最大化最小化关闭按钮
        private Visibility _isShowTitle;
        public Visibility IsShowTitle
        {
            get { return _isShowTitle; }
            set { SetProperty(ref _isShowTitle, value); }
        }

        //关闭按钮的初始颜色
        private Brush _closeButtonColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#777777"));
        public Brush CloseButtonColor
        {
            get { return _closeButtonColor; }
            set { SetProperty(ref _closeButtonColor, value); }
        }

        //关闭按钮的悬浮颜色
        private Brush _closeButtonHoverColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#50777777"));
        public Brush CloseButtonHoverColor
        {
            get { return _closeButtonHoverColor; }
            set { SetProperty(ref _closeButtonHoverColor, value); }
        }

        //关闭按钮的按下颜色
        private Brush _closeButtonPressColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#32777777"));
        public Brush CloseButtonPressColor
        {
            get { return _closeButtonPressColor; }
            set { SetProperty(ref _closeButtonPressColor, value); }
        }

        //窗口的边框粗细
        private Thickness windowBorderThickness = new Thickness(0, 0, 0, 0);
        public Thickness WindowBorderThickness
        {
            get { return windowBorderThickness; }
            set { SetProperty(ref windowBorderThickness, value); }
        }

        private Visibility visibilityTopButton;
        public Visibility VisibilityTopButton
        {
            get { return visibilityTopButton; }
            set { SetProperty(ref visibilityTopButton, value); }
        }

        public DialogWindowBase()
        {
            // The field starts at zero thickness, but this constructor sets it, so every dialog
            // begins with a border of 1 on all four sides unless a subclass changes it.
            WindowBorderThickness = new Thickness(1);
        }

        #region 继承接口
        public string Title => GetTitle();

        /// <summary>
        /// Null until OnDialogOpened fills it from the Guid dialog parameter.
        /// Instance_CloseDialogWindowEvent compares broadcast ids against it.
        /// </summary>
        public string DialogWindowGuid;

        public bool CanCloseDialog()
        {
            return CanClose();
        }

        public void OnDialogClosed()
        {
            // Removes the handler added in OnDialogOpened. The DialogWindowTool singleton holds a
            // reference to every subscriber, so without this it would keep a closed dialog alive
            // and still try to close it.
            Utilities.DialogWindowTool.Instance.CloseDialogWindowEvent -= Instance_CloseDialogWindowEvent;

            DialogClosed();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Subscribes before the Guid is read and before the subclass hook runs. Each
            // OnDialogOpened must be matched by an OnDialogClosed, or the handler is added twice.
            Utilities.DialogWindowTool.Instance.CloseDialogWindowEvent += Instance_CloseDialogWindowEvent;
            DialogWindowGuid = GetDialogParameterValue<string>(parameters, DialogWindowParameter.Guid);
            DialogOpened(parameters);
        }

        /// <summary>
        /// Ignores null or empty ids. Otherwise it closes with Cancel only when the broadcast id
        /// equals this dialog's own Guid, so one broadcast reaches one dialog.
        /// </summary>
        private void Instance_CloseDialogWindowEvent(string guid)
        {
            if (string.IsNullOrEmpty(guid) == false)
            {
                if (DialogWindowGuid.Equals(guid))
                    this.CloseDialog(false);
            }
        }

        /// <summary>
        /// Prism's dialog service listens to this event. CloseDialog is the only place in this
        /// class that raises it.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The Title property calls this on every read, so an override may return a value that
        /// changes over time.
        /// </summary>
        public virtual string GetTitle()
        {
            return "";
        }

        /// <summary>
        /// Prism asks CanCloseDialog before closing, and returning false from an override keeps the
        /// dialog open.
        /// </summary>
        public virtual bool CanClose()
        {
            return true;
        }

        public virtual void DialogClosed()
        {
        }

        public virtual void DialogOpened(IDialogParameters parameters)
        {
        }

        #endregion

        /// <summary>
        /// Puts the module the dialog is used in (cd2, currentModule) on the tracing events that
        /// follow.
        /// </summary>
        protected void SetTracingDevice()
        {
            Core.Tracing.GA4.GA4Service.Instance.CurrentModule = Module.ModuleBase.CurrentModuleName.ToString();
        }

        protected virtual void OnKeyDown(KeyEventArgs args)
        {
        }

        /// <summary>
        /// Closes the dialog without a result (the opener reads it as cancelled).
        /// </summary>
        public void CloseDialog()
        {
            CloseDialog(false);
        }

        public void CloseDialog(bool result, object data = null)
        {
            // Dispatcher.Invoke runs the body on the UI thread and waits for it to finish.
            // Subclasses can therefore call CloseDialog from worker threads, as
            // WhatsAppEncrytViewModel does from its background check.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                DialogResult dialogResult = new DialogResult(result ? ButtonResult.OK : ButtonResult.Cancel);
                // The payload is stored under the Result enum's name even when it is null, so the
                // opener always finds the key. true maps to OK and false to Cancel.
                dialogResult.Parameters.Add(DialogWindowParameter.Result.ToString(), data);
                RequestClose?.Invoke(dialogResult);
            }));
        }

        /// <summary>
        /// Resolves the IEventAggregator through GetInstance on every call and returns the shared
        /// event of type T.
        /// </summary>
        public T GetEvent<T>() where T : EventBase, new()
        {
            return this.GetInstance<IEventAggregator>().GetEvent<T>();
        }
    }
}
