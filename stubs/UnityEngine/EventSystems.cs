// Part of the engine stand-in (UnityEngine.EventSystems): the event system (selection, arrow-key
// navigation, submit), its input modules, event data and handler interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
    }

    /// <summary>Base of the UI components.</summary>
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        /// <summary>A blank child carrying a component, made when the component is added (an asset child for a prefab).</summary>
        internal T MakeChild<T>(string childName) where T : Component
        {
            var prev = Engine.CreatingAsset;
            Engine.CreatingAsset = gameObject._isAsset;
            try
            {
                var child = new GameObject(childName);
                child.transform._parent = transform;
                transform._children.Add(child.transform);
                return child.AddComponent<T>();
            }
            finally { Engine.CreatingAsset = prev; }
        }
    }

    /// <summary>
    /// The selected object. Each frame (with an enabled input module on its object) the selected
    /// selectable handles its own keys first (typing into an input field), then the arrow keys move
    /// the selection along the navigation and Submit (Return, KeypadEnter, Space, joystick 0 or the
    /// host's "Submit" button) clicks a button or flips a toggle.
    /// </summary>
    public partial class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        [NonSerialized] private GameObject _selected;
        [NonSerialized] private bool _selecting;

        public static EventSystem current { get { return _current; } }

        public GameObject currentSelectedGameObject { get { return _selected; } }

        internal static void Reset() { _current = null; }

        internal override void EngineOnEnable() { if (_current == null) _current = this; }

        internal override void EngineOnDisable() { if (ReferenceEquals(_current, this)) _current = null; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (_selecting)
            {
                Debug.LogError("Attempting to select " + (selected == null ? "null" : selected.name) + " while already selecting an object.");
                return;
            }
            if (ReferenceEquals(selected, _selected)) return;
            _selecting = true;
            try
            {
                var data = new BaseEventData(this);
                var old = _selected;
                if (old != null)
                    foreach (var h in Handlers<IDeselectHandler>(old)) Send(() => h.OnDeselect(data));
                _selected = selected;
                if (selected != null)
                    foreach (var h in Handlers<ISelectHandler>(selected)) Send(() => h.OnSelect(data));
            }
            finally { _selecting = false; }
        }

        private static List<T> Handlers<T>(GameObject go)
        {
            return go._components.Where(c => !c._destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).OfType<T>().ToList();
        }

        private static void Send(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        private static readonly KeyCode[] Arrows = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

        /// <summary>One frame of keyboard handling, run by EngineHost.Step before the Updates.</summary>
        internal static void Process()
        {
            var es = _current;
            if (es == null || !es.isActiveAndEnabled) return;
            if (!es.gameObject._components.Any(c => (c is StandaloneInputModule || c is TouchInputModule) && ((Behaviour)c).isActiveAndEnabled)) return;
            var sel = es._selected;
            if (sel == null) return;
            var selectables = Handlers<Selectable>(sel);
            foreach (var s in selectables)
                if (s.EngineHandleInput()) return;
            foreach (var key in Arrows)
            {
                if (!Input.GetKeyDown(key)) continue;
                var s = selectables.FirstOrDefault();
                var next = s == null ? null : s.FindNeighbour(key);
                if (next != null && next.isActiveAndEnabled) es.SetSelectedGameObject(next.gameObject);
                return;
            }
            if (Input.GetButtonDown("Submit"))
                foreach (var s in selectables) Send(s.EngineSubmit);
        }
    }

    public partial class StandaloneInputModule : UIBehaviour
    {
        public bool forceModuleActive { get; set; }
        public float inputActionsPerSecond { get; set; } = 10f;
    }

    public partial class TouchInputModule : UIBehaviour
    {
        public bool forceModuleActive { get; set; }
    }
}
