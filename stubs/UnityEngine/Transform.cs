// Part of the engine stand-in (UnityEngine): Transform and RectTransform (hierarchy and a plain 2D layout).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, scale and place in the hierarchy of a GameObject.</summary>
    public partial class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Vector3 _localScale = Vector3.one;
        internal Vector3 _localEulerAngles;

        public Transform parent { get { return _parent; } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public int GetSiblingIndex() { return _parent == null ? Engine.RootIndex(_gameObject) : _parent._children.IndexOf(this); }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        internal void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, unlike Unity, which reorders root objects in
            // the scene; the method is also internal here, while Unity's SetSiblingIndex is
            // public.
            if (_parent == null) return;
            var list = _parent._children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (var t = parent; t != null; t = t._parent)
                if (t == this) throw new InvalidOperationException("A transform cannot become its own descendant.");
            Vector3 world = position;
            if (_parent != null) _parent._children.Remove(this);
            _parent = parent;
            if (parent != null) parent._children.Add(this);
            // Only position is kept here, while Unity's SetParent with worldPositionStays true
            // also keeps world rotation and scale.
            if (worldPositionStays) position = world;
            Engine.RefreshActiveState(_gameObject);
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                Transform found = null;
                foreach (var c in current._children)
                    if (!c._gameObject._destroyed && c._gameObject.name == part) { found = c; break; }
                if (found == null) return null;
                current = found;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(_children).GetEnumerator(); }

        /// <summary>
        /// Read-only in this stub, while Unity's localPosition can also be set.
        /// </summary>
        public Vector3 localPosition { get { return _localPosition; } }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        private Vector3 ParentScale()
        {
            Vector3 s = Vector3.one;
            for (var t = _parent; t != null; t = t._parent)
                s = new Vector3(s.x * t._localScale.x, s.y * t._localScale.y, s.z * t._localScale.z);
            return s;
        }

        /// <summary>World position: the local positions of the chain, each scaled by its parents (no rotation).</summary>
        public Vector3 position
        {
            get
            {
                if (_parent == null) return _localPosition;
                var s = ParentScale();
                var p = _parent.position;
                return new Vector3(p.x + _localPosition.x * s.x, p.y + _localPosition.y * s.y, p.z + _localPosition.z * s.z);
            }
            set
            {
                if (_parent == null) { _localPosition = value; return; }
                var s = ParentScale();
                var p = _parent.position;
                _localPosition = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
            }
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 localEulerAngles
        {
            get { return _localEulerAngles; }
            set { _localEulerAngles = value; }
        }

        /// <summary>World rotation as angles: the sum of the chain's local angles.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                // Angles are only added and never wrapped here, unlike Unity, which composes the
                // rotations and reports each angle from 0 to 360.
                var e = _localEulerAngles;
                for (var t = _parent; t != null; t = t._parent) e = e + t._localEulerAngles;
                return e;
            }
            set
            {
                var e = _parent == null ? Vector3.zero : _parent.eulerAngles;
                _localEulerAngles = value - e;
            }
        }

        /// <summary>Moves the transform by translation in world space.</summary>
        public void Translate(Vector3 translation) { position = position + translation; }
    }

    /// <summary>A transform with a rectangle: anchors, pivot, size and anchored position.</summary>
    public sealed partial class RectTransform : Transform
    {
        internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 _pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 _sizeDelta = new Vector2(100f, 100f);
        internal Vector2 _anchoredPosition;

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
        public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; } }

        public Vector2 offsetMin
        {
            get { return _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                _anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                _anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        /// <summary>The rectangle in local space: the anchored area plus sizeDelta, placed around the pivot (a root canvas covers the screen).</summary>
        public Rect rect
        {
            get
            {
                Vector2 size;
                if (_parent == null && _gameObject != null && _gameObject.GetComponent(typeof(Canvas)) != null)
                    size = new Vector2(Screen.width, Screen.height);
                else
                {
                    var p = _parent as RectTransform;
                    var ps = p == null ? Vector2.zero : p.rect.size;
                    size = new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x,
                                       ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
                }
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Writes the four corners of the rectangle in world space (bottom-left first, clockwise).</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null or short array is skipped silently here, where Unity logs an error, and the
            // corners ignore rotation, which Unity applies.
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            var r = rect;
            var p = position;
            var s = localScale;
            for (var t = _parent; t != null; t = t._parent)
                s = new Vector3(s.x * t._localScale.x, s.y * t._localScale.y, s.z * t._localScale.z);
            fourCornersArray[0] = new Vector3(p.x + r.x * s.x, p.y + r.y * s.y, p.z);
            fourCornersArray[1] = new Vector3(p.x + r.x * s.x, p.y + (r.y + r.height) * s.y, p.z);
            fourCornersArray[2] = new Vector3(p.x + (r.x + r.width) * s.x, p.y + (r.y + r.height) * s.y, p.z);
            fourCornersArray[3] = new Vector3(p.x + (r.x + r.width) * s.x, p.y + r.y * s.y, p.z);
        }
    }
}
