// Part of the engine stand-in (UnityEngine): objects, game objects, components, behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of every engine object. A destroyed object compares equal to null.</summary>
    public partial class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name;

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return _name; }
        internal virtual void SetNameInternal(string value) { _name = value; }

        /// <summary>True while the object has not been destroyed.</summary>
        internal virtual bool IsAlive { get { return !_destroyed; } }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || !a.IsAlive;
            bool bNull = (object)b == null || !b.IsAlive;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other)
        {
            if (other == null) return !IsAlive;
            var o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }

        public static void Destroy(Object obj, float t) { Engine.QueueDestroy(obj, t); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Engine.Instantiate(original, parent, false);
        }
    }

    /// <summary>An object in the scene: a name, a transform, components, an active flag.</summary>
    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        /// <summary>True for a loaded prefab (an asset): it is not in the scene and gets no messages.</summary>
        [NonSerialized] internal bool _isAsset;
        [NonSerialized] internal long _order;
        [NonSerialized] private RectTransform _transform;

        public GameObject(string name) : this(name, Engine.CreatingAsset, true) { }

        internal GameObject(string name, bool isAsset, bool register)
        {
            this.name = name;
            _isAsset = isAsset;
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (register) Engine.Register(this);
        }

        public Transform transform { get { return _transform; } }

        public string tag { get; set; } = "Untagged";

        public GameObject gameObject { get { return this; } }

        /// <summary>Active in the scene: not an asset, and every object up the chain is active.</summary>
        internal bool activeInHierarchy { get { return !_isAsset && ActiveChain; } }

        /// <summary>Every object up the chain is active (used by searches, which also work on prefab assets).</summary>
        internal bool ActiveChain
        {
            get
            {
                if (_destroyed) return false;
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            _activeSelf = value;
            Engine.RefreshActiveState(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (var c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        internal T[] GetComponents<T>() { return _components.Where(c => !c._destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Engine.Walk(this, includeInactive))
            {
                var c = go.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var go in Engine.Walk(this, includeInactive))
                list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }

        /// <summary>The first component of type T on this object or an ancestor (active ones only).</summary>
        internal T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!t._gameObject.ActiveChain) continue;
                var c = t._gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        internal override bool IsAlive { get { return !_destroyed; } }
    }

    /// <summary>Base of everything attached to a GameObject.</summary>
    public partial class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        // Life cycle state kept by the engine.
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _enabledState;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal bool _startQueued;
        [NonSerialized] internal long _order;

        public GameObject gameObject { get { return _gameObject; } }

        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }

        internal override string GetNameInternal() { return _gameObject == null ? null : _gameObject.name; }
        internal override void SetNameInternal(string value) { if (_gameObject != null) _gameObject.name = value; }

        internal override bool IsAlive { get { return !_destroyed && _gameObject != null && !_gameObject._destroyed; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

        // Engine hooks for the stand-in's own components (no reflection, not visible to scripts).
        internal virtual void EngineOnAdded() { }
        internal virtual void EngineOnEnable() { }
        internal virtual void EngineOnDisable() { }
        internal virtual void EngineUpdate() { }
        internal virtual void EngineOnDestroy() { }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public partial class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject != null) Engine.RefreshComponentState(this);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
    }

    /// <summary>Base of every script. Messages are found by name, as in the engine.</summary>
    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        /// <summary>Calls the method methodName after time seconds, then every repeatRate seconds (once when 0).</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }
    }
}
