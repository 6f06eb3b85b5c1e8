// Part of the engine stand-in (UnityEngine): the scene, the life cycle of components, messages,
// Destroy, Instantiate and the blank placeholders for fields a scene would fill.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        /// <summary>True while a prefab asset is being built: new GameObjects are assets.</summary>
        internal static bool CreatingAsset;

        private static long _nextOrder;
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<Component> SceneComponents = new List<Component>();
        private static readonly List<Component> StartQueue = new List<Component>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> DelayedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();

        private sealed partial class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Rate;
        }

        internal static void ResetScene()
        {
            // Every scene object and component is marked destroyed here without OnDisable or
            // OnDestroy being called, whereas Unity calls both on the objects of a scene it
            // unloads.
            foreach (var go in SceneObjects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            SceneObjects.Clear();
            SceneComponents.Clear();
            StartQueue.Clear();
            PendingDestroy.Clear();
            DelayedDestroy.Clear();
            Invokes.Clear();
            MessageCache.Clear();
            CreatingAsset = false;
            _placeholderDepth = 0;
        }

        internal static void Register(GameObject go)
        {
            go._order = ++_nextOrder;
            if (!go._isAsset) SceneObjects.Add(go);
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return SceneObjects.Where(g => !g._destroyed && g.transform._parent == null).ToList();
        }

        internal static int RootIndex(GameObject go) { return Roots().ToList().IndexOf(go); }

        /// <summary>The object and its descendants, depth first in sibling order; inactive branches skipped unless asked.</summary>
        internal static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
        {
            var stack = new Stack<GameObject>();
            if (includeInactive || root.ActiveChain) stack.Push(root);
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                if (go._destroyed) continue;
                yield return go;
                var children = go.transform._children;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    var child = children[i]._gameObject;
                    if (includeInactive || child._activeSelf) stack.Push(child);
                }
            }
        }

        // ---- Components and their life cycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null) throw new ArgumentNullException("componentType");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent asking for invalid type " + type.FullName);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);

            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            c.EngineOnAdded();
            FillPlaceholders(c);
            RefreshComponentState(c);
            return c;
        }

        private static void Attach(GameObject go, Component c)
        {
            c._gameObject = go;
            c._order = ++_nextOrder;
            go._components.Add(c);
            if (!go._isAsset) SceneComponents.Add(c);
        }

        /// <summary>Runs Awake, OnEnable and OnDisable for every component of the object and its descendants, as their state now asks.</summary>
        internal static void RefreshActiveState(GameObject go)
        {
            if (go == null || go._isAsset || go._destroyed) return;
            foreach (var g in Walk(go, true).ToList())
                foreach (var c in g._components.ToList())
                    RefreshComponentState(c);
        }

        internal static void RefreshComponentState(Component c)
        {
            var go = c._gameObject;
            if (c._destroyed || go == null || go._isAsset || go._destroyed) return;
            if (go.activeInHierarchy && !c._awoken)
            {
                c._awoken = true;
                CallMessage(c, "Awake");
            }
            if (c._destroyed || go._destroyed) return;
            bool goActive = go.activeInHierarchy;
            var behaviour = c as Behaviour;
            bool shouldEnable = goActive && (behaviour == null || behaviour._enabled);
            if (shouldEnable && !c._enabledState)
            {
                c._enabledState = true;
                c.EngineOnEnable();
                CallMessage(c, "OnEnable");
                if (!c._started && !c._startQueued)
                {
                    c._startQueued = true;
                    StartQueue.Add(c);
                }
            }
            else if (!shouldEnable && c._enabledState)
            {
                c._enabledState = false;
                CallMessage(c, "OnDisable");
                c.EngineOnDisable();
            }
            if (!goActive && c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        // ---- Messages ----

        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> MessageCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>The script's own method of that name (any access), searched from the most derived script type up to the engine's types.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (MessageCache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t.Assembly != EngineAssembly; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters);
                if (found != null) break;
            }
            MessageCache[key] = found;
            return found;
        }

        /// <summary>Calls a message on a component; an exception is logged, as the engine does.</summary>
        internal static object CallMessage(Component c, string name, object arg = null, bool hasArg = false)
        {
            var m = FindMessage(c.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            object[] args;
            if (ps.Length == 0) args = null;
            else if (hasArg && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) args = new[] { arg };
            else return null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Sends a message with one argument to every component on an active object.</summary>
        internal static void Broadcast(string name, object arg)
        {
            foreach (var c in SceneComponents.ToList())
                if (!c._destroyed && c._awoken && c._gameObject.activeInHierarchy)
                    CallMessage(c, name, arg, true);
        }

        // ---- Frame phases ----

        internal static void RunStarts()
        {
            for (int guard = 0; guard < 100 && StartQueue.Count > 0; guard++)
            {
                var batch = StartQueue.ToList();
                StartQueue.Clear();
                foreach (var c in batch)
                {
                    c._startQueued = false;
                    if (c._destroyed || !c._enabledState || c._started) continue;
                    c._started = true;
                    var r = CallMessage(c, "Start");
                    if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            }
        }

        internal static void RunUpdate(string message)
        {
            bool engineUpdate = message == "Update";
            foreach (var c in SceneComponents.ToList())
            {
                if (c._destroyed || !c._enabledState) continue;
                if (engineUpdate) c.EngineUpdate();
                if (c._started && !c._destroyed && c._enabledState) CallMessage(c, message);
            }
        }

        internal static void RunInvokes()
        {
            foreach (var e in Invokes.ToList())
            {
                if (!e.Target.IsAlive) { Invokes.Remove(e); continue; }
                if (Time.time < e.Due) continue;
                if (e.Rate > 0f) e.Due += e.Rate; else Invokes.Remove(e);
                var m = FindMessage(e.Target.GetType(), e.Method);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                CallMessage(e.Target, e.Method);
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            Invokes.Add(new InvokeEntry { Target = target, Method = method, Due = Time.time + time, Rate = rate });
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if ((object)obj == null || obj._destroyed) return;
            if (!PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if ((object)obj != null) DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void RunDestroys()
        {
            foreach (var d in DelayedDestroy.Where(d => Time.time >= d.Value).ToList())
            {
                DelayedDestroy.Remove(d);
                QueueDestroy(d.Key);
            }
            for (int guard = 0; guard < 100 && PendingDestroy.Count > 0; guard++)
            {
                var batch = PendingDestroy.ToList();
                PendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            SceneObjects.RemoveAll(g => g._destroyed);
            SceneComponents.RemoveAll(c => c._destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                var all = Walk(go, true).ToList();
                foreach (var g in all)
                    foreach (var c in g._components.ToList())
                        if (c._enabledState)
                        {
                            c._enabledState = false;
                            CallMessage(c, "OnDisable");
                            c.EngineOnDisable();
                        }
                foreach (var g in all)
                {
                    foreach (var c in g._components.ToList()) DestroyComponent(c);
                    g._destroyed = true;
                }
                var p = go.transform._parent;
                if (p != null) p._children.Remove(go.transform);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                if (comp._enabledState)
                {
                    comp._enabledState = false;
                    CallMessage(comp, "OnDisable");
                    comp.EngineOnDisable();
                }
                DestroyComponent(comp);
                comp._gameObject._components.Remove(comp);
                return;
            }
            obj._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            Invokes.RemoveAll(e => ReferenceEquals(e.Target, c));
            if (c._awoken) CallMessage(c, "OnDestroy");
            c.EngineOnDestroy();
            c._destroyed = true;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if ((object)original == null || !original.IsAlive)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = go ?? comp.gameObject;
            var map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var prevAsset = CreatingAsset;
            CreatingAsset = false;
            GameObject root;
            try { root = CloneObject(source, null, map, pairs); }
            finally { CreatingAsset = prevAsset; }
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            RefreshActiveState(root);
            return go != null ? (Object)root : map[comp];
        }

        private static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(src.name, false, true);
            copy._activeSelf = src._activeSelf;
            copy.tag = src.tag;
            map[src] = copy;
            map[src.transform] = copy.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, copy.transform));
            if (parent != null)
            {
                copy.transform._parent = parent;
                parent._children.Add(copy.transform);
            }
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var child in src.transform._children.ToList())
                if (!child._gameObject._destroyed) CloneObject(child._gameObject, copy.transform, map, pairs);
            return copy;
        }

        private static readonly object Skip = new object();

        /// <summary>Copies what the engine would serialize: the engine's own fields, and a script's public or [SerializeField] fields.</summary>
        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    var v = CopyValue(f.GetValue(src), map, depth);
                    if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.DeclaringType.Assembly == EngineAssembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate) return Skip;
            // An event is copied without the listeners added at run time.
            var unityEvent = v as Events.UnityEventBase;
            if (unityEvent != null)
            {
                var copy = (Events.UnityEventBase)Activator.CreateInstance(type);
                foreach (var p in unityEvent.Persistent)
                    copy.Persistent.Add(new KeyValuePair<Object, string>((Object)CopyValue(p.Key, map, depth), p.Value));
                return copy;
            }
            if (v is Events.IEngineEvent) return Activator.CreateInstance(type);
            if (depth > 7) return Skip;
            if (type.IsValueType)
            {
                if (!HasReferenceFields(type)) return v;
                object boxed = v;
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            if (type.IsArray)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = CopyValue(a.GetValue(i), map, depth + 1);
                    if (!ReferenceEquals(e, Skip)) na.SetValue(e, i);
                }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    var e = CopyValue(item, map, depth + 1);
                    list.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && (type.Assembly == EngineAssembly || !IsFramework(type.Assembly)))
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) copy = ctor.Invoke(null);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }

        private static bool HasReferenceFields(Type t)
        {
            return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasReferenceFields(f.FieldType)));
        }

        private static bool IsFramework(Assembly a)
        {
            var n = a.GetName().Name;
            return n == "System.Private.CoreLib" || n.StartsWith("System.") || n.StartsWith("Microsoft.") || n == "mscorlib" || n == "netstandard";
        }

        private sealed partial class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        // ---- Placeholders ----

        private static int _placeholderDepth;
        internal const int MaxPlaceholderDepth = 3;

        /// <summary>
        /// Gives every empty field that a scene or prefab would fill a blank value: a child object
        /// named after the field carrying the component (or the child itself for a GameObject), a
        /// blank asset, an empty array or list, an empty string or a new serializable object.
        /// </summary>
        internal static void FillPlaceholders(Component c)
        {
            if (_placeholderDepth >= MaxPlaceholderDepth) return;
            _placeholderDepth++;
            try
            {
                var go = c._gameObject;
                for (var t = c.GetType(); t != null && t.Assembly != EngineAssembly; t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(f) || f.GetValue(c) != null) continue;
                        // Unity creates no child objects or blank assets for an empty field: an
                        // Object reference that the scene leaves unassigned stays equal to null
                        // there.
                        var v = Placeholder(f.FieldType, f.Name, go);
                        if (v != null) f.SetValue(c, v);
                    }
                }
            }
            finally { _placeholderDepth--; }
        }

        private static object Placeholder(Type ft, string name, GameObject owner)
        {
            if (ft == typeof(string)) return "";
            if (ft == typeof(GameObject)) return NewChild(owner, name);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || ft.ContainsGenericParameters) return null;
                var child = NewChild(owner, name);
                if (typeof(Transform).IsAssignableFrom(ft)) return child.transform;
                return child.AddComponent(ft);
            }
            if (typeof(Object).IsAssignableFrom(ft)) return Assets.Blank(ft, name);
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsAbstract && !ft.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(ft)
                && !IsFramework(ft.Assembly) && ft.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(ft);
            return null;
        }

        internal static GameObject NewChild(GameObject owner, string name)
        {
            var prev = CreatingAsset;
            CreatingAsset = owner._isAsset;
            try
            {
                var child = new GameObject(name);
                child.transform._parent = owner.transform;
                owner.transform._children.Add(child.transform);
                return child;
            }
            finally { CreatingAsset = prev; }
        }
    }
}
