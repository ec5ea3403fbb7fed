/*
 * A generic pub-sub event whose payload type is chosen by each use.
 */
using Prism.Events;

namespace Project.Events.FunctionButton
{
    public class FunctionButtonEnabledChanged<T> : EventBase<T>
    {
    }
}
