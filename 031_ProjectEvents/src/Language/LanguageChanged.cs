/*
 * A pub-sub event with no payload, so publishing it only notifies subscribers.
 */
using Prism.Events;

namespace Project.Events.Language
{
    public class LanguageChanged : EventBase
    {

    }
}
