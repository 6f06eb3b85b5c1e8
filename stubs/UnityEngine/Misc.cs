// Part of the engine stand-in (UnityEngine): attributes, Camera, Canvas, CanvasGroup, Animator,
// Animation and AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Makes a private field serialized (copied by Instantiate, filled like a scene would).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class HideInInspector : Attribute
    {
    }

    /// <summary>AddComponent adds the required components first.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed partial class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public partial class Camera : Behaviour
    {
    }

    /// <summary>A UI root. A disabled canvas hides what is under it (see HostRenderer).</summary>
    public sealed partial class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public partial struct AnimatorStateInfo
    {
        internal string _name;

        public bool IsName(string name) { return _name == name; }
    }

    /// <summary>
    /// Keeps its parameters. The current state is "Normal" at first, then the last bool set true
    /// or trigger set; setting the current state's bool false goes back to "Normal".
    /// </summary>
    public partial class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [NonSerialized] private string _state = "Normal";

        public bool logWarnings { get; set; } = true;

        public bool GetBool(string name)
        {
            bool v;
            return _bools.TryGetValue(name, out v) && v;
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
            if (value) _state = name;
            else if (_state == name) _state = "Normal";
        }

        public void SetTrigger(string name) { _state = name; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { _name = _state }; }

        /// <summary>Back to the first state with cleared parameters.</summary>
        public void Rebind()
        {
            _bools.Clear();
            _state = "Normal";
        }
    }

    /// <summary>The legacy animation component (only removed by the project).</summary>
    public sealed partial class Animation : Behaviour
    {
    }

    /// <summary>A curve through keys (Hermite between keys, clamped outside them).</summary>
    [Serializable]
    public partial class AnimationCurve
    {
        private List<float[]> _keys = new List<float[]>(); // time, value, inTangent, outTangent (copied by Instantiate)

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var c = new AnimationCurve();
            c._keys.Add(new[] { timeStart, valueStart, 0f, 0f });
            c._keys.Add(new[] { timeEnd, valueEnd, 0f, 0f });
            return c;
        }

        public float Evaluate(float time)
        {
            if (_keys.Count == 0) return 0f;
            if (time <= _keys[0][0]) return _keys[0][1];
            var last = _keys[_keys.Count - 1];
            if (time >= last[0]) return last[1];
            for (int i = 0; i < _keys.Count - 1; i++)
            {
                var a = _keys[i];
                var b = _keys[i + 1];
                if (time > b[0]) continue;
                float dt = b[0] - a[0];
                if (dt <= 0f) return b[1];
                float t = (time - a[0]) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a[1] + (t3 - 2 * t2 + t) * a[3] * dt
                     + (-2 * t3 + 3 * t2) * b[1] + (t3 - t2) * b[2] * dt;
            }
            return last[1];
        }
    }
}
