/*
 * Data for a toggle: its on/off value and change callback.
 */
using System;

namespace Assets.Scripts.Components.Elements
{
    public class ToggleUiElement : UiElement
    {
        public bool Value;
        public Action<bool> OnValueChanged;
    }
}
