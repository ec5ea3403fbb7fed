/*
 * Dialog for renaming a file-like item, in which the user edits the name without its extension.
 * DialogOpened reads the old name and the check and save callbacks, then splits the old name into
 * the editable base name and the extension. Each text change is passed through CorrectFileName,
 * and the caret is shifted to allow for characters the correction added or removed. Save puts the
 * extension back and closes with false if the name did not change. Otherwise it calls the check
 * callback, then the save callback, and closes with true only if both return true, so a failed
 * rename leaves the dialog open.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using Utilities;
using Utilities.CorrectString;
using Utilities.Extensions;
using Utilities.WPF.UI;

namespace Module.DeviceManager.ViewModel.DeviceManager.Window
{
    internal class FilesItemManageViewModel : Module.Base.ViewModel.DialogWindow.DialogWindowBase
    {
        /// <summary>
        /// The old name's extension, appended again on save so that the user edits only the base
        /// name.
        /// </summary>
        private string extension;
        private string itemName;
        private string newTitle;
        private string errorTip;
        public string ItemName
        {
            get { return itemName; }
            set
            {
                SetProperty(ref itemName, value);
            }
        }
        public string NewTitle
        {
            get { return newTitle; }
            set
            {
                SetProperty(ref newTitle, value);
            }
        }
        public string ErrorTip
        {
            get { return errorTip; }
            set { SetProperty(ref errorTip, value); }
        }
        public DelegateCommand ComandSave { get; private set; }
        public DelegateCommand ComandCancel { get; private set; }
        public DelegateCommand<object> NameChangedEvent { get; private set; }
        public DelegateCommand<object> TBLoadedEvent { get; private set; }
        /// <summary>
        /// The full original name, extension included, used to detect an unchanged name.
        /// </summary>
        string oldName;
        /// <summary>
        /// If this callback is missing, the check fails and Save never closes with a new name.
        /// </summary>
        private Func<string, bool> NameCheckCallBack = null;
        private Func<object, string, bool> NameSaveCallBack = null;
        /// <summary>
        /// Passed unchanged as the first argument of NameSaveCallBack.
        /// </summary>
        private object NameSaveCallBack_Par1 = null;
        public FilesItemManageViewModel()
        {
            this.ComandSave = new DelegateCommand(this.OnSave);
            this.ComandCancel = new DelegateCommand(this.OnCancel);
            this.NameChangedEvent = new DelegateCommand<object>(this.OnNameChanged);
            this.TBLoadedEvent = new DelegateCommand<object>(this.OnTBLoaded);
        }

        private void OnTBLoaded(object obj)
        {
            if (obj is System.Windows.RoutedEventArgs e)
            {
                if (e.OriginalSource is System.Windows.Controls.TextBox tb)
                {
                    if (!string.IsNullOrEmpty(itemName))
                    {
                        tb.Focus();
                        // Selects as many characters as the base name has, starting from the text
                        // box's current selection start.
                        tb.SelectionLength = itemName.Length;
                    }
                }
            }
        }
        private void OnNameChanged(object obj)
        {
            if (obj is System.Windows.Controls.TextChangedEventArgs e)
            {
                if (e.OriginalSource is System.Windows.Controls.TextBox tb)
                {
                    string oldTextBoxItemName = tb.Text;
                    var caret = tb.CaretIndex;
                    #region 规范化输入的字符串
                    // The corrected text is written back through ItemName, which can change the
                    // text box contents under the caret.
                    this.ItemName = Utilities.CorrectString.CorrectStringTool.CorrectFileName(tb.Text);
                    if (!string.IsNullOrEmpty(itemName))
                    {
                        if (itemName.Length != oldTextBoxItemName.Length)
                        {
                            // Shifts the caret by the change in length: if the correction shortens
                            // a 5-character text to 4 with the caret at 3, the caret moves to 2.
                            caret -= (oldTextBoxItemName.Length - itemName.Length);
                        }
                        tb.CaretIndex = caret;
                    }
                    #endregion
                }
            }
        }
        private void OnCancel()
        {
            this.CloseDialog(false, null);
        }
        private void OnSave()
        {
            // An empty name closes the dialog unchanged when there was an old name; otherwise the
            // dialog stays open.
            if (string.IsNullOrEmpty(itemName))
            {
                if (!string.IsNullOrEmpty(oldName))
                {
                    this.CloseDialog(false, null);
                }
                return;
            }
            var newName = itemName + this.extension;
            // A name that differs only in letter case counts as unchanged.
            if (oldName?.Equals(newName, StringComparison.OrdinalIgnoreCase) == true)
            {
                this.CloseDialog(false, null);
                return;
            }
            bool result = false;
            // The save callback runs only after the check passes; if either fails, result stays
            // false and the dialog remains open.
            if (NameCheckCallBack?.Invoke(newName) == true)
            {
                result = NameSaveCallBack?.Invoke(NameSaveCallBack_Par1, newName) == true;
            }
            if (result)
            {
                this.CloseDialog(result, null);
            }
        }
        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            NameCheckCallBack = GetDialogParameterValue<Func<string, bool>>(parameters, Project.Enums.Control.DialogWindowParameter.NameCheck);
            NameSaveCallBack = GetDialogParameterValue<Func<object, string, bool>>(parameters, Project.Enums.Control.DialogWindowParameter.NameSave);
            NameSaveCallBack_Par1 = GetDialogParameterValue<object>(parameters, Project.Enums.Control.DialogWindowParameter.NameSave_Par1);
            oldName = GetDialogParameterValue<string>(parameters, Project.Enums.Control.DialogWindowParameter.OldName);
            // Splits the old name into the editable base name and the extension kept for Save.
            this.ItemName = CorrectStringTool.TryGetFileNameWithoutExtension(oldName);
            this.extension = CorrectStringTool.TryGetExtension(oldName);
        }
    }
}
