/*
 * Opens Prism dialogs by window name and asks open dialogs to close through an event.
 * OpenDialogWindow tags the parameters with a Guid, resolves IDialogService through ServiceLocator
 * and shows the window on the WPF dispatcher. CloseDialogWindow raises CloseDialogWindowEvent with
 * that Guid from a pool thread, and the subscribers do the actual closing. One shared instance is
 * reached through Instance.
 */
using System;
using System.Web.UI;
using Project.Enums.Control;
using Prism.Services.Dialogs;
using CommonServiceLocator;
using System.Threading.Tasks;
using Module.Base.Model;

namespace Module.Base.Utilities
{
    public class DialogWindowTool
    {
        private static DialogWindowTool _dialogWindowTool;
        private static object _lockInit = new object();
        public static DialogWindowTool Instance
        {
            get
            {
                if (_dialogWindowTool == null)
                {
                    // The second null check inside the lock keeps two racing threads from each
                    // building an instance.
                    lock (_lockInit)
                    {
                        if (_dialogWindowTool == null)
                        {
                            _dialogWindowTool = new DialogWindowTool();
                        }
                    }
                }

                return _dialogWindowTool;
            }
        }

        public event Action<string> CloseDialogWindowEvent;

        private DialogWindowTool()
        {
        }

        /// <summary>
        /// 打开模拟窗口并传递参数
        /// </summary>
        /// <param name="windowName">模态窗口的名称</param>
        /// <param name="parameter">特殊传递参数(特定的key-value)</param>
        public DialogWindowResult OpenDialogWindow(DialogWindowName windowName, DialogParameters parameter, string guid = "", bool isShowDialog = true)
        {
            // 如果参数为null,那么创建新的实例
            if (parameter == null)
            {
                parameter = new DialogParameters();
            }

            // With no guid given, the window name becomes the Guid. That is the same string the
            // enum overload of CloseDialogWindow sends.
            if (string.IsNullOrEmpty(guid))
            {
                guid = windowName.ToString();
            }

            // 添加guid参数
            if (!parameter.ContainsKey(DialogWindowParameter.Guid.ToString()))
            {
                // A Guid already present in the parameters is kept, so the guid argument is
                // ignored in that case.
                parameter.Add(DialogWindowParameter.Guid.ToString(),guid);
            }

            DialogWindowResult result = new DialogWindowResult();

            // Without a current WPF Application nothing is shown, and the freshly constructed
            // result is returned untouched.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                IDialogService dialogService = ServiceLocator.Current.GetInstance<IDialogService>();
                if (isShowDialog)
                {
                    // ShowDialog blocks until the window closes, so the callback fills result
                    // before the method returns. Show returns at once and fills the same object
                    // later.
                    dialogService.ShowDialog(windowName.ToString(), parameter, dialogResult =>
                    {
                        result.Result = dialogResult != null ? dialogResult.Result == ButtonResult.OK : false;
                        result.Parameters = dialogResult.Parameters;
                    });
                }
                else
                {
                    dialogService.Show(windowName.ToString(), parameter, dialogResult =>
                    {
                        result.Result = dialogResult != null ? dialogResult.Result == ButtonResult.OK : false;
                        result.Parameters = dialogResult.Parameters;
                    });
                }

            });

            return result;
        }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        public void CloseDialogWindow(DialogWindowName windowName)
        {
            CloseDialogWindow(windowName.ToString());
        }

        public void CloseDialogWindow(string guid)
        {
            // This runs on a pool thread, so handlers run off the UI thread and the call returns
            // before they finish.
            Task.Factory.StartNew(() =>
            {
                CloseDialogWindowEvent?.Invoke(guid);
            });
        }
    }
}
