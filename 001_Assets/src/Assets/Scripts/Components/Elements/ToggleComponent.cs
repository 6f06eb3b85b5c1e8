/*
 * Binds a Unity Toggle to the ToggleUiElement held in UiElement. Init copies the value and hooks
 * up the element's callback, and the Toggle is the main selectable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class ToggleComponent : ElementComponent
    {
        private ToggleUiElement _toggleUiElement;

        public Toggle Toggle;

        private void Start()
        {
            Init();
        }

        public override void Init()
        {
            // Init does nothing when UiElement is null or is not a ToggleUiElement.
            _toggleUiElement = UiElement as ToggleUiElement;
            if (_toggleUiElement == null)
            {
                return;
            }

            base.Init();

            Toggle.isOn = _toggleUiElement.Value;
            // isOn is set before the event is replaced, so the element's callback does not fire
            // for the starting value, and repeated Init calls do not stack listeners.
            Toggle.onValueChanged = new Toggle.ToggleEvent();

            if (_toggleUiElement.OnValueChanged != null)
            {
                Toggle.onValueChanged.AddListener(_toggleUiElement.OnValueChanged.Invoke);
            }
        }

        public override Selectable MainSelectable => Toggle;
    }
}
