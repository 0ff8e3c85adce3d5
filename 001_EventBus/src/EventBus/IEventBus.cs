using System;
using UnityEngine;

namespace pelvotro.eventbus
{
    /// <summary>
    /// Contains the listening methods - allows limiting what you can do with a given Event Bus, 
    /// e.g. only allowing it to be used as a bigger 'central' bus
    /// </summary>
    public interface IEventBus
    {
        /// <summary>
        /// Only firing and listening are exposed. Attaching a child bus stays on EventBus.
        /// </summary>
        void Fire<T>(T event_) where T : struct;
        void AddListener<T>(Action<T> listener, GameObject gameObjectToAutoDestroyOn = null) where T : struct;
        void RemoveListener<T>(Action<T> listener) where T : struct;
    }
}
