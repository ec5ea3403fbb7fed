/*
 * Serves as the base view model for the module navigation bar, exposing the title and the
 * show/enabled state of the home and back buttons for binding. The title comes from a resource
 * key, and a LanguageChanged subscription made in the constructor looks it up again from the
 * stored key whenever the language changes. The home command navigates to the shell's home page
 * unless a subclass overrides it, back must be supplied by subclasses, and the loaded hook does
 * nothing by default.
 */
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Project.Enums;
using Project.Enums.Control;
using Project.Events.Language;
using Utilities.Extensions;
using System.Windows;
using Utilities;

namespace Module.Base.ViewModel.CommonControl
{
    public abstract class NavigationBarViewModel : ModuleBase
    {
        private string _moduleTitle;

        private string titleKey;

        private bool isHomeButtonEnabed;

        private bool isShowHomeButton;

        private bool isShowBackButton;

        private bool isBackButtonEnabled;

        /// <summary>
        /// 标题名称
        /// </summary>
        public string ModuleTitle
        {
            get { return _moduleTitle; }
            set
            {
                SetProperty(ref _moduleTitle, value);
            }
        }

        public string TitleKey
        {
            get { return titleKey; }
            set
            {
                // Resolves the displayed title from the new key before storing that key, so
                // ModuleTitle is already updated when TitleKey change notification fires.
                ModuleTitle = GetResourceValue(value);
                SetProperty(ref titleKey, value);
            }
        }

        /// <summary>
        /// 首页按钮是否可用
        /// </summary>
        public bool IsHomeButtonEnabled
        {
            get { return isHomeButtonEnabed; }
            set
            {
                SetProperty(ref isHomeButtonEnabed, value);
            }
        }

        /// <summary>
        /// 能否展示首页按钮
        /// </summary>
        public bool IsShowHomeButton
        {
            get { return isShowHomeButton; }
            set
            {
                SetProperty(ref isShowHomeButton, value);
            }
        }

        /// <summary>
        /// 能否展示后退按钮
        /// </summary>
        public bool IsShowBackButton
        {
            get { return isShowBackButton; }
            set
            {
                SetProperty(ref isShowBackButton, value);
            }
        }

        /// <summary>
        /// 后退按钮是否可用
        /// </summary>
        public bool IsBackButtonEnabled
        {
            get { return isBackButtonEnabled; }
            set
            {
                SetProperty(ref isBackButtonEnabled, value);
            }
        }

        public DelegateCommand CommandHome { get; }

        public DelegateCommand CommandBack { get; }

        public DelegateCommand CommandLoaded { get; }

        public NavigationBarViewModel()
        {
            // The home button starts hidden but enabled, so making it visible later is enough to
            // make it usable.
            IsShowHomeButton = false;

            IsHomeButtonEnabled = true;

            CommandHome = new DelegateCommand(OnCommandHome);

            CommandBack = new DelegateCommand(OnCommandBack);

            CommandLoaded = new DelegateCommand(OnCommandLoaded);

            // This subscription is made in the constructor and never removed here, so every
            // instance keeps refreshing its title for each language change.
            EventAggregator.GetEvent<LanguageChanged>().Subscribe(OnLanguageChanged);
        }

        private void OnLanguageChanged()
        {
            // Uses the last key stored by TitleKey; before any key is set this passes null to
            // GetResourceValue.
            ModuleTitle = GetResourceValue(titleKey);
        }

        protected virtual void OnCommandHome()
        {
            // The default home target is the shell's home page (Home) in the Shell_MainView region.
            // Subclasses override this for a different home.
            RequestNavigate("Shell_MainView", NavigationName.Home);
        }

        /// <summary>
        /// Each navigation bar must define where back leads.
        /// </summary>
        protected abstract void OnCommandBack();

        /// <summary>
        /// Empty hook run by CommandLoaded; subclasses override it to act when the bar's view
        /// loads.
        /// </summary>
        protected virtual void OnCommandLoaded()
        {
        }
    }
}
