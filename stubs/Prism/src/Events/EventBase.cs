// Stands in for Prism's EventBase (Prism is not served here): the subscriber list of one event.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    public abstract class EventBase
    {
        /// <summary>
        /// A subscriber's method with its target held weakly, so a subscription alone does not keep
        /// the subscriber alive. A static method has no target and stays.
        /// </summary>
        private sealed class Subscription
        {
            public WeakReference Target;
            public MethodInfo Method;
            public Type DelegateType;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        protected void InternalSubscribe(Delegate action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription
                {
                    Target = action.Target == null ? null : new WeakReference(action.Target),
                    Method = action.Method,
                    DelegateType = action.GetType()
                });
            }
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Method == action.Method
                    && (s.Target == null ? action.Target == null : ReferenceEquals(s.Target.Target, action.Target)));
            }
        }

        /// <summary>
        /// The live subscribers, in subscription order; those whose target was collected are dropped.
        /// </summary>
        protected List<Delegate> GetLiveSubscribers()
        {
            List<Delegate> live = new List<Delegate>();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Target != null && !s.Target.IsAlive);
                foreach (Subscription s in _subscriptions)
                {
                    object target = s.Target?.Target;
                    if (s.Target != null && target == null)
                    {
                        continue;
                    }
                    live.Add(target == null
                        ? Delegate.CreateDelegate(s.DelegateType, s.Method)
                        : Delegate.CreateDelegate(s.DelegateType, target, s.Method));
                }
            }
            return live;
        }
    }
}
