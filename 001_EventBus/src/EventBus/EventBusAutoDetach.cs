/*
 * Removes event bus listeners once the GameObject they were tied to is destroyed.
 * EventBus.AddListener calls Setup, which reuses or adds this component on the GameObject and
 * records the bus, listener and event type; OnDestroy then removes each recorded listener from its
 * bus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace pelvotro.eventbus
{
    public class EventBusAutoDetach : MonoBehaviour
    {
        struct SubscriberInfo
        {
            public EventBus bus;
            public Delegate listener;
            /// <summary>
            /// Kept because the listener is stored as an untyped Delegate, and RemoveListener needs
            /// the type to find its dispatcher.
            /// </summary>
            public Type eventType;
        }
        List<SubscriberInfo> subscribers = new List<SubscriberInfo>();

        public static void Setup<EventType>(GameObject gameObject, EventBus eventBus, Action<EventType> eventListener) where EventType : struct
        {
            var ed = gameObject.GetComponent<EventBusAutoDetach>();
            if (ed == null)
            {
                ed = gameObject.AddComponent<EventBusAutoDetach>();
            }

            ed.subscribers.Add(new SubscriberInfo() { bus = eventBus, listener = eventListener, eventType = typeof(EventType) });
        }

        private void OnDestroy()
        {
            for (var i = 0; i < subscribers.Count; i++)
            {
                var s = subscribers[i];
                s.bus.RemoveListener(s.listener, s.eventType);
            }

            subscribers.Clear();
        }
    }
}
