/*
 * Dialog that shows an ImportItemCategory and a line counting how many of its items are checked.
 * DialogOpened registers OnCheckedChanged on the category, and each check change rebuilds the
 * colored count text. OK unregisters the handler and closes with true.
 */
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.DialogWindow;
using Module.DeviceManager.Model;
using Prism.Commands;
using Prism.Services.Dialogs;
using Utilities;
using Utilities.WPF.UI;

namespace Module.DeviceManager.ViewModel.DeviceManager.Window
{
    internal class ImportFilesViewsViewModel : DialogWindowBase
    {
        private ImportItemCategory categoryItem;

        private object selectionTip;
        public ImportItemCategory CategoryItem
        {
            get { return categoryItem; }
            set
            {
                SetProperty(ref categoryItem, value);
            }
        }
        public object SelectionTip
        {
            get { return selectionTip; }
            set { SetProperty(ref selectionTip, value); }
        }
        public DelegateCommand CommandOk { get; private set; }
        

        public ImportFilesViewsViewModel()
        {
            this.CommandOk = new DelegateCommand(this.OnClickOK);
        }
        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
             this.CategoryItem = GetDialogParameterValue<ImportItemCategory>(parameters, Project.Enums.Control.DialogWindowParameter.ImportItemCategory);
            this.categoryItem.RegistCheckedChangedEvent(OnCheckedChanged);
            // Called once with null so the count appears at once; the handler does not use its
            // argument.
            OnCheckedChanged(null);
        }

        private void OnCheckedChanged(DataItemBase obj)
        {
            var count = this.categoryItem.GetCheckedCount(false);
            // The plural resource is used only above one, so both 0 and 1 take the singular text.
            var resourceID = this.GetResourceValue(count > 1 ? "DM_Import_Main_SelectedItems" : "DM_Import_Main_SelectedItem");
            // Builds the tip from the resource text, an explanation brush and a highlight brush,
            // together with the "XXXX" marker and the count.
            SelectionTip = UITool.CreateColorTextBlock(resourceID, this.GetBrushValue("Brush_Foreground_Explian"), this.GetBrushValue("Brush_Foreground_HightLight"), "XXXX", count.ToString());
        }

        private void OnClickOK()
        {
            // Unregisters before closing, so the category stops calling into this dialog.
            this.categoryItem.UnregistCheckedChangedEvent(OnCheckedChanged);
            this.CloseDialog(true, null);
        }
    }
}
