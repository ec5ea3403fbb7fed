/*
 * Event argument that ModelBase builds for its selection and check events. It carries the changing
 * model and the child and parent flags taken from SetSelected or SetChecked.
 */
namespace Module.Base.Model
{
    public class SelectionChagedArg
    {
        public ModelBase Data { get; set; }

        /// <summary>
        /// 处理的选中状态变化事件，不继续处理
        /// </summary>
        public bool IsHandled { get; set; }

        /// <summary>
        /// 是否改变子按钮的选中状态，不发布Check事件，仅用于特定场景，仅对极特殊情况使用！！！
        /// </summary>
        public bool IsChangeChild { get; set; }

        /// <summary>
        /// 是否改变父按钮的选中状态，不发布Check事件，仅用于特定场景，仅对极特殊情况使用！！！
        /// </summary>
        public bool IsChangeParent { get; set; }
    }
}
