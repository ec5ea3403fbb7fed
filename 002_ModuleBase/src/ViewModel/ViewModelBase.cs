using CommonServiceLocator;
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Resource.Utilities;
using System;
using System.Diagnostics;
using System.Windows.Media;
using Utilities.WPF.UI;

namespace Module.Base.ViewModel
{
    /// <summary>
    /// Base of every view model of the modules: resource lookups, the service locator, events,
    /// logging and the dialog windows (parameters are gathered by AddDialogWindowParameter and
    /// handed to the next dialog that opens).
    /// </summary>
    public abstract class ViewModelBase : BindableBase
    {
        /// <summary>
        /// Parameters for the next dialog; cleared once that dialog is opened.
        /// </summary>
        protected DialogParameters DialogParameter { get; set; }

        public T GetInstance<T>()
        {
            return ServiceLocator.Current.GetInstance<T>();
        }

        public T GetEvent<T>() where T : EventBase, new()
        {
            return GetInstance<IEventAggregator>().GetEvent<T>();
        }

        #region Resources
        public string GetResourceValue(string key)
        {
            return ResourceManager.GetResourceValue(key);
        }

        public object GetResourceObject(string key)
        {
            return ResourceManager.GetResourceObject(key);
        }

        public ImageSource GetImageSourceValue(string key)
        {
            return ResourceManager.GetImageSourceValue(key);
        }

        public ImageSource GetImageSourceValue(Enum key)
        {
            return ResourceManager.GetImageSourceValue(key.ToString());
        }

        public Brush GetBrushValue(string key)
        {
            return ResourceManager.GetBrushValue(key);
        }

        public Brush GetBrushValue(ResourceBrush brush)
        {
            return ResourceManager.GetBrushValue(brush);
        }
        #endregion

        #region Log
        protected void WriteInfo(string message)
        {
            Trace.TraceInformation($"[{GetType().Name}] {message}");
        }

        protected void WriteDebugInfo(string message)
        {
            Debug.WriteLine($"[{GetType().Name}] {message}");
        }

        protected void WriteWarning(string message)
        {
            Trace.TraceWarning($"[{GetType().Name}] {message}");
        }

        protected void WriteError(string message)
        {
            Trace.TraceError($"[{GetType().Name}] {message}");
        }

        protected void WriteError(Exception exception)
        {
            Trace.TraceError($"[{GetType().Name}] {exception}");
        }
        #endregion

        #region Dialog window
        public static T GetDialogParameterValue<T>(IDialogParameters parameters, DialogWindowParameter key)
        {
            if (parameters == null || !parameters.ContainsKey(key.ToString()))
            {
                return default(T);
            }
            return parameters.GetValue<T>(key.ToString());
        }

        /// <summary>
        /// Adds a parameter for the next dialog; a second value under the same key replaces the first.
        /// </summary>
        public void AddDialogWindowParameter(DialogWindowParameter key, object value)
        {
            if (DialogParameter == null)
            {
                DialogParameter = new DialogParameters();
            }
            if (DialogParameter.ContainsKey(key.ToString()))
            {
                DialogParameters temp = new DialogParameters();
                foreach (var item in DialogParameter)
                {
                    if (item.Key != key.ToString())
                    {
                        temp.Add(item.Key, item.Value);
                    }
                }
                DialogParameter = temp;
            }
            DialogParameter.Add(key.ToString(), value);
        }

        /// <summary>
        /// Opens the dialog with the gathered parameters and returns its result and parameters.
        /// </summary>
        /// <param name="canDragMove">false hands the window the parameter "CanDragMove" = false</param>
        public DialogWindowResult OpenDialogWindowNew(DialogWindowName windowName, string guid = "", bool isModel = true, bool canDragMove = true)
        {
            if (!canDragMove)
            {
                if (DialogParameter == null)
                {
                    DialogParameter = new DialogParameters();
                }
                DialogParameter.Add("CanDragMove", false);
            }
            DialogParameters parameters = DialogParameter;
            DialogParameter = null;
            return DialogWindowTool.Instance.OpenDialogWindow(windowName, parameters, guid, isModel);
        }

        /// <summary>
        /// Opens the dialog with the gathered parameters; true when it closed with OK.
        /// </summary>
        public bool OpenDialogWindow(DialogWindowName windowName, string guid = "", bool isModel = true)
        {
            return OpenDialogWindowNew(windowName, guid, isModel).Result;
        }

        /// <summary>
        /// Opens the dialog with the given parameters and returns its result and parameters.
        /// </summary>
        public DialogWindowResult OpenDialogWindowNew(DialogWindowName windowName, DialogParameters parameters, string guid = "", bool isModel = true)
        {
            return DialogWindowTool.Instance.OpenDialogWindow(windowName, parameters, guid, isModel);
        }

        /// <summary>
        /// Opens the dialog with the given parameters; true when it closed with OK.
        /// </summary>
        public bool OpenDialogWindow(DialogWindowName windowName, DialogParameters parameters, string guid = "", bool isModel = true)
        {
            return OpenDialogWindowNew(windowName, parameters, guid, isModel).Result;
        }

        /// <summary>
        /// Opens the confirmation window, without a title, under guid (by which it can be closed).
        /// The button texts are resource keys.
        /// </summary>
        public bool OpenConfirmationWindow(object description, ConfirmWindowButtonType buttonType = ConfirmWindowButtonType.OK, string yesButtonContent = "", string noButtonContent = "", string guid = "")
        {
            return OpenConfirmationWindow(description, "", buttonType, yesButtonContent, noButtonContent, guid);
        }

        /// <summary>
        /// Opens the confirmation window with a title. The button texts are resource keys.
        /// </summary>
        public bool OpenConfirmationWindow(object description, string title, ConfirmWindowButtonType buttonType = ConfirmWindowButtonType.OK, string yesButtonContent = "", string noButtonContent = "", string guid = "")
        {
            ConfirmWindowParameter parameter = new ConfirmWindowParameter
            {
                tile = title,
                description = description,
                buttonType = buttonType,
                yesButtonContent = yesButtonContent,
                noButtonContent = noButtonContent
            };
            AddDialogWindowParameter(DialogWindowParameter.ConfirmMessage, parameter);
            return OpenDialogWindow(DialogWindowName.ConfirmationView, guid, true);
        }
        #endregion
    }
}
