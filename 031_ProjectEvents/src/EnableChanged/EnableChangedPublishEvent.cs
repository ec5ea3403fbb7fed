/*
 * Broadcasts enable-state changes, with each EnableChangedModel pairing the changed area, given as
 * an EnableChangedType, with its new on or off state.
 */
using Prism.Events;

namespace Project.Events.EnableChanged
{
    public class EnableChangedPublishEvent : EventBase<EnableChangedModel>
    {
    }

    public class EnableChangedModel
    {
        public EnableChangedType ChangedType { get; set; }

        public bool IsEnable { get; set; }
    }
}
