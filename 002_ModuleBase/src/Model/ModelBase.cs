/*
 * Base for bindable models that carry a selection state and a nullable check state, each raising a
 * before event and an after event around a change. Every instance subscribes its virtual
 * OnLanguageChanged to the LanguageChanged event in its constructor, so the service locator must
 * be configured before any model is created. SetSelected and SetChecked change state quietly by
 * default. For one assignment they switch off event raising and set the child and parent flags,
 * then restore all three to true.
 */
using Prism.Events;
using Prism.Mvvm;
using Project.Events.Language;
using System;

namespace Module.Base.Model
{
    public abstract class ModelBase : BindableBase
    {

        /// <summary>
        /// 新增标识
        /// </summary>
        private bool _isNewAdd;
        /// <summary>
        /// 新增标识
        /// </summary>
        public bool IsNewAdd
        {
            get { return _isNewAdd; }
            set { SetProperty(ref this._isNewAdd, value); }
        }

        /// <summary>
        /// 选中状态变化事件
        /// </summary>
        public event Action<SelectionChagedArg> SelectionChangingEvent;

        /// <summary>
        /// 选中状态已变化事件
        /// </summary>
        public event Action<SelectionChagedArg> SelectionChangedEvent;

        /// <summary>
        /// 是否可以激活事件
        /// </summary>
        protected bool IsCanActivatingEvent { get; set; } = true;

        /// <summary>
        /// 是否改变子按钮的选中状态，不发布Check事件，仅用于特定场景
        /// </summary>
        private bool _isChangeChild = true;

        /// <summary>
        /// 是否改变父按钮的选中状态，不发布Check事件，仅用于特定场景
        /// </summary>
        private bool _isChangeParent = true;

        private bool isSelected;
        /// <summary>
        /// 选中状态
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Assigning the current value returns early, so no events fire. Otherwise the
                // Changing handlers still see the old value and the Changed handlers see the new
                // one.
                if (value == isSelected)
                    return;
                if (IsCanActivatingEvent)
                { SelectionChangingEvent?.Invoke(GetArg()); }
                SetProperty(ref this.isSelected, value);
                if (IsCanActivatingEvent)
                { SelectionChangedEvent?.Invoke(GetArg()); }
            }
        }

        private bool? isChecked = false;
        /// <summary>
        /// 勾选状态
        /// </summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (value == isChecked)
                    return;
                // Follows the same sequence as IsSelected. Null is compared as its own value, so
                // going from false to null raises both events.
                if (IsCanActivatingEvent)
                { CheckChangingEvent?.Invoke(GetArg()); }
                SetProperty(ref this.isChecked, value);

                if (IsCanActivatingEvent)
                { CheckChangedEvent?.Invoke(GetArg()); }
            }
        }


        /// <summary>
        /// 勾选状态变化事件
        /// </summary>
        public event Action<SelectionChagedArg> CheckChangingEvent;

        /// <summary>
        /// 勾选状态已变化事件
        /// </summary>
        public event Action<SelectionChagedArg> CheckChangedEvent;

        public ModelBase()
        {
            IEventAggregator eventaggregator = CommonServiceLocator.ServiceLocator.Current
                 .GetInstance<IEventAggregator>();
            eventaggregator.GetEvent<LanguageChanged>().Subscribe(this.OnLanguageChanged);
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        public virtual void OnLanguageChanged()
        {
        }

        /// <summary>
        /// Builds a new argument object on each call, so a handler that sets IsHandled on the
        /// Changing argument does not affect the object passed to the Changed event. The flags copy
        /// the current _isChangeChild and _isChangeParent, which are false only inside SetSelected
        /// or SetChecked.
        /// </summary>
        private SelectionChagedArg GetArg()
        {
            return new SelectionChagedArg()
            {
                Data = this,
                IsChangeChild = _isChangeChild,
                IsChangeParent = _isChangeParent
            };
        }

        /// <summary>
        /// 设置选中状态
        /// </summary>
        /// <param name="isSelected">是否选中状态</param>
        /// <param name="isPublishEvent">是否发布事件</param>
        /// <param name="isChangeChild">是否改变子按钮的选中状态，不发布Check事件，仅用于特定场景</param>
        /// <param name="isChangeParent">是否改变父按钮的选中状态，不发布Check事件，仅用于特定场景</param>
        public void SetSelected(bool isSelected, bool isPublishEvent = false, bool isChangeChild = false, bool isChangeParent = false)
        {
            // With the default arguments nothing is published, so SetSelected(true) updates the
            // binding without notifying listeners. Passing isPublishEvent true raises both events
            // with the given flags. The reset afterwards makes later direct assignments raise
            // events with both flags true again.
            IsCanActivatingEvent = isPublishEvent;
            _isChangeChild = isChangeChild;
            _isChangeParent = isChangeParent;
            IsSelected = isSelected;
            IsCanActivatingEvent = true;
            _isChangeChild = true;
            _isChangeParent = true;
        }

        /// <summary>
        /// 设置勾选状态
        /// </summary>
        /// <param name="isChecked">勾选状态</param>
        /// <param name="isPublishEvent">是否发布事件</param>
        /// <param name="isChangeChild">是否改变子按钮的选中状态，不发布Check事件，仅用于特定场景</param>
        /// <param name="isChangeParent">是否改变父按钮的选中状态，不发布Check事件，仅用于特定场景</param>
        public void SetChecked(bool? isChecked, bool isPublishEvent = false, bool isChangeChild = false, bool isChangeParent = false)
        {
            IsCanActivatingEvent = isPublishEvent;
            _isChangeParent = isChangeParent;
            _isChangeChild = isChangeChild;
            IsChecked = isChecked;
            IsCanActivatingEvent = true;
            _isChangeChild = true;
            _isChangeParent = true;
        }
    }
}
