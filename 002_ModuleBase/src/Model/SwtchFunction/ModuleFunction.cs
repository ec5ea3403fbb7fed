/*
 * Model for a function-switch button: its icons, its localized label, its enabled state and the
 * navigation target in ModuleType. Text is looked up from the resource key given to the
 * constructor and reloaded on each LanguageChanged event. A FunctionButtonEnabledChanged event
 * sets IsEnabled on each instance that is not currently selected.
 */
using Prism.Events;
using System;
using System.Windows.Media;
using Project.Events.FunctionButton;
using Project.Events.Language;
using Resource.Utilities;
using Project.Enums.Control;

namespace Module.Base.Model.SwtchFunction
{
    public class ModuleFunction:ModelBase
    {
        public NavigationName ModuleType { get; private set; }

        private ImageSource imageNormal;

        /// <summary>
        /// 普通状态的图标
        /// </summary>
        public ImageSource ImageNormal
        {
            get { return imageNormal; }
            set { SetProperty(ref imageNormal, value); }
        }

        private ImageSource imageHover;
        /// <summary>
        /// 高亮状态的图标
        /// </summary>
        public ImageSource ImageHover
        {
            get { return imageHover; }
            set { SetProperty(ref imageHover, value); }
        }
        private ImageSource imageDisabled;

        /// <summary>
        /// 不可用状态的图标
        /// </summary>
        public ImageSource ImageDisabled
        {
            get { return imageDisabled; }
            set { SetProperty(ref imageDisabled, value); }
        }

        private string text;

        /// <summary>
        /// 按钮文字
        /// </summary>
        public string Text
        { 
            get { return text; }
            private set { SetProperty(ref text, value); }
        }

        private bool isEnabled = true;

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        private string _textKey;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="moduleType"></param>
        public ModuleFunction(string textKey, NavigationName moduleType)
        {
            // _textKey is stored before OnLanguageChanged is called at the end, because that call
            // reads it to fill Text.
            _textKey = textKey;
            ModuleType = moduleType;
            IEventAggregator eventaggregator = CommonServiceLocator.ServiceLocator.Current
                 .GetInstance<IEventAggregator>();
            eventaggregator.GetEvent<LanguageChanged>().Subscribe(this.OnLanguageChanged);
            eventaggregator.GetEvent<FunctionButtonEnabledChanged<bool>>().Subscribe(this.OnSelectionChanged);
            OnLanguageChanged();
        }

        private void OnSelectionChanged(bool obj)
        {
            // A selected button keeps its current IsEnabled, so broadcasting false disables only
            // the buttons that are not selected.
            if (IsSelected)
            {
                return;
            }

            IsEnabled = obj;
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // ResourceManager resolves the key for the current language. Text has a private
            // setter, so this is the only path that changes it.
            this.Text = ResourceManager.GetResourceValue(_textKey);
        }
    }
}
