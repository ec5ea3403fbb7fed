/*
 * Edits export settings: one file format per data category, the default export folder, and a flag
 * stored under the isFakeUsername setting key. All values are stored through ConfigTool.
 * DialogOpened sets the menu flag and button text, then builds the table of supported formats,
 * then builds one FormatData row per category, preselected from the stored setting.
 * InitDefaultConfig must run before InitionPanel, because the rows index that table. OK writes
 * every row's chosen format and a non-blank folder path, then closes with true. Cancel closes with
 * false, but the flag has already been written by its setter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Module.Base.Model;
using Module.Base.ViewModel.DialogWindow;
using Project.Enums.Control;
using Project.Enums.Data;
using Prism.Commands;
using Prism.Services.Dialogs;
using Utilities.Config;
using Utilities.FileFolderDialog;

namespace Project.Shell.ViewModel.Window
{
    public class ExportFomatViewModel : DialogWindowBase
    {
        private bool _IsMenuConfig;
        private string _ButtonContent;

        public bool IsMenuConfig
        {
            get { return _IsMenuConfig; }
            set { SetProperty(ref _IsMenuConfig, value); }
        }

        public string ButtonContent
        {
            get { return _ButtonContent; }
            set { SetProperty(ref _ButtonContent, value); }
        }

        private bool _IsDisClaimer;

        public bool IsDisClaimer
        {
            get
            {
                return _IsDisClaimer;
            }
            set
            {
                SetProperty(ref _IsDisClaimer, value);
                // Every assignment writes to the configuration immediately, including the load in
                // InitionPanel. A toggle is therefore kept even if the dialog is cancelled.
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.isFakeUsername, IsDisClaimer, true);
            }
        }

        private string _exportPath;

        public string ExportPath
        {
            get
            {
                return _exportPath;
            }

            set {  SetProperty(ref _exportPath, value); }
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            // Only the exact string "true" sets the flag. A missing key or any other value leaves
            // it false.
            if (parameters?.GetValue<string>("IsMenuConfig") == "true")
            {
                IsMenuConfig = true;
            }
            else
            {
                IsMenuConfig = false;
            }

            ButtonContent = GetResourceValue("Setting_saveButton");

            base.DialogOpened(parameters);
            dataTypes = parameters.GetValue< Dictionary<DataCategory, List<object>>>(DialogWindowParameter.DataTypes.ToString());
            // The button reads "save" when no data-type map was passed, and "OK" when one was.
            if (dataTypes == null)
            {
                ButtonContent = GetResourceValue("Setting_saveButton");
            }
            else
            {
                ButtonContent = GetResourceValue("Setting_OKButton");
            }
            InitDefaultConfig();
            InitionPanel();
        }

        private void InitDefaultConfig()
        {

            // Maps each format setting key to the formats offered, in display order; for example,
            // contacts offers VCF, then CSV. The table is rebuilt on every open.
            _supportFormat = new Dictionary<CSecondNodeKey, List<ExportFormatType>>();
            _supportFormat.Add(CSecondNodeKey.MsgFileFormat, new List<ExportFormatType> { ExportFormatType.HTML, ExportFormatType.DOCX, ExportFormatType.XLSX });
            _supportFormat.Add(CSecondNodeKey.CalFileFormat, new List<ExportFormatType> { ExportFormatType.CSV, ExportFormatType.XLSX });
            _supportFormat.Add(CSecondNodeKey.ContactForamt, new List<ExportFormatType> { ExportFormatType.VCF, ExportFormatType.CSV });
            _supportFormat.Add(CSecondNodeKey.CallLogForamt, new List<ExportFormatType> { ExportFormatType.HTML, ExportFormatType.XLSX });
            _supportFormat.Add(CSecondNodeKey.whatsappFileFormat, new List<ExportFormatType> { ExportFormatType.HTML, ExportFormatType.DOCX, ExportFormatType.XLSX });
            _supportFormat.Add(CSecondNodeKey.lineFileFormat, new List<ExportFormatType> { ExportFormatType.HTML, ExportFormatType.DOCX, ExportFormatType.XLSX });
            _supportFormat.Add(CSecondNodeKey.WifiFormart, new List<ExportFormatType> { ExportFormatType.CSV, ExportFormatType.XLSX });
        }

        private void InitionPanel()
        {
            //Disclaimer
            IsDisClaimer = ConfigTool.Instance.GetValueOfSecondNode<bool>(CRootKey.Setting, CSecondNodeKey.isFakeUsername);
            ExportPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);
            // Cleared first so that reopening the dialog does not duplicate rows.
            formatDatas.Clear();
            // The row order is fixed here: call log, contacts, message, calendar, WhatsApp, Line,
            // Wi-Fi.
            List<DataCategory> categories = new List<DataCategory> { DataCategory.Calllog, DataCategory.Contacts, DataCategory.Message, DataCategory.Calendar
                ,DataCategory.WhatsApp,DataCategory.Line,DataCategory.Wifi };
            // The initial value matters only for a category without a case below. Every category
            // listed has one.
            var sk = CSecondNodeKey.MsgFileFormat;
            foreach (var item in categories)
            {
                FormatData formatatdata = new FormatData(item);
                switch (item)
                {
                    case DataCategory.Message:
                        formatatdata.TypeName = GetResourceValue("Setting_message");
                        sk = CSecondNodeKey.MsgFileFormat;
                        break;
                    case DataCategory.Calendar:
                        formatatdata.TypeName = GetResourceValue("Setting_calendar");
                        sk = CSecondNodeKey.CalFileFormat;
                        break;
                    case DataCategory.Contacts:
                        formatatdata.TypeName = GetResourceValue("Setting_contact");
                        sk = CSecondNodeKey.ContactForamt;
                        break;
                    case DataCategory.Calllog:
                        formatatdata.TypeName = GetResourceValue("Setting_calllog");
                        sk = CSecondNodeKey.CallLogForamt;
                        break;
                    case DataCategory.WhatsApp:
                        formatatdata.TypeName = GetResourceValue("Setting_whatsapp");
                        sk = CSecondNodeKey.whatsappFileFormat;
                        break;
                    case DataCategory.Line:
                        formatatdata.TypeName = GetResourceValue("Setting_line");
                        sk = CSecondNodeKey.lineFileFormat;
                        break;
                    case DataCategory.Wifi:
                        formatatdata.TypeName = GetResourceValue("Setting_Wifi");
                        sk = CSecondNodeKey.WifiFormart;
                        break;
                }
                formatatdata.SettingKey = sk;
                // The key chosen above must exist in the supported-format table, or the indexer
                // throws KeyNotFoundException.
                _supportFormat[sk].ForEach(p =>
                {
                    formatatdata.FormatType.Add(new FormatModel(p));
                });
                formatatdata.SetDefault(ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, sk));
                formatDatas.Add(formatatdata);
            }

        }

        public DelegateCommand OKCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand PathChangeCommand { get; set; }

        public ObservableCollection<FormatData> formatDatas { get; } = new ObservableCollection<FormatData>();

        public ExportFomatViewModel()
        {
            OKCommand = new DelegateCommand(OnOk);
            CancelCommand = new DelegateCommand(OnCancel);
            PathChangeCommand = new DelegateCommand(OnPathChange);
        }

        private void OnPathChange()
        {
            // Opens the folder picker with an empty initial path. A blank or whitespace result
            // leaves the current path unchanged.
            var rst = ChooseDialogTool.OpenSelectFolderDialog("");

            if (!string.IsNullOrWhiteSpace(rst))
            {
                ExportPath = rst;
            }
        }

        private void OnCancel()
        {
            CloseDialog(false);
        }

        private void OnOk()
        {
            foreach (var item in formatDatas)
            {
                // Each row saves its selected format's string under that row's own key. First
                // throws InvalidOperationException if a row has no selected format.
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, item.SettingKey, item.FormatType.First(p => p.IsSelected).FormatString, false);
            }

            // A blank path is not written, so the previously stored folder remains.
            if (!string.IsNullOrWhiteSpace(ExportPath))
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, ExportPath, true);
            }
            CloseDialog(true);
        }

        private Dictionary<DataCategory, List<object>> dataTypes;
        private Dictionary<CSecondNodeKey, List<ExportFormatType>> _supportFormat;
    }
}
