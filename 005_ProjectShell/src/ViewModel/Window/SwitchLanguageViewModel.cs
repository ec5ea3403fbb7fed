/*
 * Presents the available languages, sorted by their index, as selectable items and switches the
 * application language. Construction fills the list and preselects the entry whose key matches a
 * stored configuration value. Assigning a selection runs the save step, which applies the selected
 * item's language if it differs from the current culture, publishes LanguageChanged, stores the
 * key, and always closes the dialog with false. Language wraps a LanguageModel to expose its image
 * and name for binding.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Core.Connection.Android;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Model;
using Module.Base.ViewModel.DialogWindow;
using Project.Enums.Control;
using Project.Events.Language;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Resource.Utilities;
using Utilities.Config;

namespace Project.Shell.ViewModel.Window
{
    public class SwitchLanguageViewModel : DialogWindowBase
    {
        public ObservableCollection<Language> DataList { get; }
        private Language _selectLanguage;

        public Language SelectLanguage
        {
            get { return _selectLanguage; }
            set
            {
                SetProperty(ref _selectLanguage, value);
                // Every assignment runs the save step, including the one made during construction.
                // Save looks for the item flagged IsSelected, not the value just assigned. At
                // construction no item is flagged yet when this runs, so no language is switched
                // then.
                CommandSaveExcute();
            }
        }

        public DelegateCommand CommandSave { get; }

        public SwitchLanguageViewModel()
        {
            DataList = new ObservableCollection<Language>();
            CommandSave = new DelegateCommand(CommandSaveExcute);
            InitLanguageList();
        }

        private void InitLanguageList()
        {
            LanguageSwitchTool.Instance.languageList.OrderBy(p => p.LIndex).ToList()
                .ForEach(p => { DataList.Add(new Language(p)); });

            string culture = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Root, CSecondNodeKey.UserInfo);

            // No match, or a null stored key, leaves the selection null and nothing flagged.
            var language = DataList.FirstOrDefault(p => p.languageModel.LKey == culture);
            SelectLanguage = language;
            if (language != null) language.IsSelected = true;
        }

        private void CommandSaveExcute()
        {
            var selectLanguage = DataList.FirstOrDefault(p => p.IsSelected);

            // Acts only when a flagged item's key differs from the current culture. Otherwise it
            // just closes.
            if (selectLanguage != null && selectLanguage.languageModel.LKey != LanguageSwitchTool.Instance.Culture)
            {
                LanguageSwitchTool.Instance.SetLanguage(selectLanguage.languageModel.LKey);
                // Published after SetLanguage so that subscribers already see the new culture.
                GetInstance<IEventAggregator>().GetEvent<LanguageChanged>().Publish();

                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.Language, selectLanguage.languageModel.LKey, true);
            }

            CloseDialog(false);
        }
    }

    public class Language : ModelBase
    {
        public LanguageModel languageModel;
        public ImageSource LanguageImage => languageModel.LImageSource;
        public string LanguageName => languageModel.LName;

        public Language(LanguageModel language)
        {
            languageModel = language;
        }
    }
}
