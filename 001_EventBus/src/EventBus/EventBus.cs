using System;
using System.Collections.Generic;
using UnityEngine;

namespace pelvotro.eventbus
{
    /// <summary>
    /// Dispatches struct events to listeners registered per event type, and forwards
    /// every fired event to any attached child Event Busses.
    /// </summary>
    public class EventBus : IEventBus
    {
        public string DebugName;
        /// <summary>
        /// Every key maps to a TypedDispatcher of that same type, which is what lets Fire cast
        /// without a check. Empty entries are dropped, so a type with no listeners has no entry.
        /// </summary>
        readonly Dictionary<Type, ITypedDispatcher> listenersByEventType = new Dictionary<Type, ITypedDispatcher>();
        readonly List<IEventBus> childBuses = new List<IEventBus>();

        public EventBus()
        {
        }

        public EventBus(string debugName)
        {
            DebugName = debugName;
        }

        interface ITypedDispatcher
        {
            void RemoveListener(Delegate del);
            void AddListener(Delegate del);
            bool IsEmpty();
        }

        /// <summary>
        /// Optional hook invoked with the bus and the event each time an event is fired.
        /// </summary>
        public static Action<EventBus, object> FireDebug;

        class TypedDispatcher<T> : ITypedDispatcher where T : struct
        {
            /// <summary>
            /// True while the current Fire loop still walks the list held in actions; it tells
            /// RemoveListener to copy the list before removing.
            /// </summary>
            bool iteratingOverActions;
            List<Action<T>> actions = new List<Action<T>>();

            public void RemoveListener(Delegate del)
            {
                // The cast throws if del is not an Action<T>, so the Delegate overload of
                // RemoveListener must be given the event type that matches the delegate.
                Action<T> action = (Action<T>)del;
                if (iteratingOverActions)
                {
                    //if we're iterating, then we may already have copied the reference to this list somewhere up the stack
                    //create a new one for ourselves before modifying it so we don't mess up iteration
                    var oldActions = actions;
                    actions = new List<Action<T>>(oldActions);

                    //then remove it
                    actions.Remove(action);

                    //don't need to create a new list if we have: we can just keep using it
                    //this assumes any actions that were removed said they didn't mind get called once anyway, which is a pretty reasonable assumption
                    iteratingOverActions = false;
                }
                else
                {
                    // List.Remove takes out only the first match, so a listener added twice needs
                    // two removals.
                    actions.Remove(action);
                }
            }

            public void AddListener(Delegate del)
            {
                Action<T> action = (Action<T>)del;
                // Duplicates are kept. An add during Fire goes to the end of the list, past the
                // count the running loop already read, so it is not called until the next Fire.
                actions.Add(action);
            }

            public bool IsEmpty()
            {
                return actions.Count == 0;
            }

            public void Fire(T event_)
            {
                var actionsCopy = actions;
                // The count is read once, so listeners added during this pass are skipped until
                // the next Fire.
                int actionsCt = actionsCopy.Count;
                for (int actionIdx = 0; actionIdx < actionsCt; actionIdx++) //for can be more performant than foreach; this function is one of the hottest game loop functions (runs every frame, most likely)
                {
                    //since .Fire() may be called multiple times on the stack, we need to make sure we
                    //haven't modified the list since then in .Add() or .Remove() or we can mess up iteration...
                    iteratingOverActions = actionsCopy == actions;
                    actionsCopy[actionIdx].Invoke(event_);
                }

                //in case execution went very deep and the .Remove() and .Add() calls ended up with all the method frames unwinding differently
                //if we didn't do this then the next .Remove() or .Add() would cause the entire list to duplicate unnecessarily
                iteratingOverActions = false;
            }
        }

        /// <summary>
        /// Optionally, a GameObject can be provided.
        /// When non-null, the listener will auto detach when that GameObject is destroyed (e.g. scene load/unload)
        /// </summary>
        public void AddListener<T>(Action<T> listener, GameObject gameObjectToAutoDestroyOn = null) where T : struct
        {
            //add listener for this event type
            ITypedDispatcher eventDispatcher;
            if (listenersByEventType.TryGetValue(typeof(T), out eventDispatcher) == false)
            {
                eventDispatcher = new TypedDispatcher<T>();
                listenersByEventType[typeof(T)] = eventDispatcher;
            }
            eventDispatcher.AddListener(listener);

            //Automatically detach from the event bus when the gameObject is destroyed
            if (gameObjectToAutoDestroyOn != null)
            {
                EventBusAutoDetach.Setup(gameObjectToAutoDestroyOn, this, listener);
            }
        }

        public void AddOneShotListener<T>(Action<T> listener) where T : struct
        {
            // Assigned null first so the lambda can refer to itself when it removes itself.
            Action<T> autoRemovingListener = null;
            autoRemovingListener = (T t) =>
            {
                listener(t);
                // Removal runs after the listener, so if the listener throws, the wrapper stays
                // registered. Only the wrapper is registered, so passing the original listener to
                // RemoveListener removes nothing.
                RemoveListener<T>(autoRemovingListener);
            };
            AddListener(autoRemovingListener);
        }

        /// <summary>
        /// Explicitly manage the lifecycle of adding and removing when the
        /// listener is added outside of Awake/OnDestroy, or if you don't
        /// destroy the object you're attached to, it's good practice to
        /// remove the listener explicitly c# lambdas must be kept in a
        /// variable to be removed directly.
        /// </summary>
        public void RemoveListener<T>(Action<T> listener) where T : struct =>
            RemoveListener(listener, typeof(T));

        public void RemoveListener(Delegate listener, Type eventType)
        {
            //remove listener
            if (listenersByEventType.TryGetValue(eventType, out var eventDispatcher))
            {
                eventDispatcher.RemoveListener(listener);
                //remove the dispatcher for this type if it's now empty
                if (eventDispatcher.IsEmpty())
                {
                    // A later AddListener creates a new dispatcher. A Fire already running keeps
                    // its own reference to the old one.
                    listenersByEventType.Remove(eventType);
                }
            }
        }

        /// <summary>
        /// This bus's listeners run first, then each child in the order attached. A child attached
        /// by a listener during this call also gets this event.
        /// </summary>
        public void Fire<T>(T event_) where T : struct
        {
            // Runs before any listener, and the event is boxed to object for it.
            FireDebug?.Invoke(this, event_);

            //run listeners
            if (listenersByEventType.TryGetValue(typeof(T), out var eventDispatcher))
            {
                ((TypedDispatcher<T>)eventDispatcher).Fire(event_);
            }

            //fire the event to any child Event Busses
            for (int childBusIdx = 0; childBusIdx < childBuses.Count; childBusIdx++)
                childBuses[childBusIdx].Fire(event_);
        }

        /// <summary>
        /// Attaches a child Event Bus: every event fired on this bus is passed on to it,
        /// after this bus's own listeners have run.
        /// </summary>
        public void AddChildBusListener(IEventBus child)
        {
            // Duplicates are rejected so a child never gets the same event twice from this bus.
            if (childBuses.Contains(child))
            {
                Debug.LogWarning("Bus already has child bus listener " + child);
                return;
            }
            childBuses.Add(child);
        }

        /// <summary>
        /// Logs a warning if the listener does not exist.
        /// </summary>
        public void RemoveChildBusListener(IEventBus child)
        {
            if (childBuses.Contains(child) == false)
            {
                Debug.LogWarning("Bus does not have child bus listener " + child);
            }

            // Runs even after the warning, and removing a child that is absent changes nothing.
            childBuses.Remove(child);
        }
    }
}
