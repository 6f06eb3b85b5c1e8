// Part of the engine stand-in (UnityEngine.Events): UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Marks the events, which Instantiate gives fresh to a copy (runtime listeners are not copied).</summary>
    internal interface IEngineEvent
    {
    }

    /// <summary>What the events share: the listeners set on a prefab, parameterless methods of components.</summary>
    [Serializable]
    public abstract partial class UnityEventBase : IEngineEvent
    {
        /// <summary>Listeners set on a prefab: a method of a component, which Instantiate points at the copy.</summary>
        internal readonly List<KeyValuePair<UnityEngine.Object, string>> Persistent = new List<KeyValuePair<UnityEngine.Object, string>>();

        internal void InvokePersistent()
        {
            foreach (var p in Persistent.ToArray()) p.Key.GetType().GetMethod(p.Value, Type.EmptyTypes).Invoke(p.Key, null);
        }
    }

    /// <summary>A list of listeners called in the order they were added.</summary>
    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (var l in _listeners.ToArray()) l();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (var l in _listeners.ToArray()) l(arg0);
        }
    }
}
