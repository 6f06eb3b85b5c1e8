/*
 * Data for a slider: its value, range, whole-number flag and change callback.
 */
using System;

namespace Assets.Scripts.Components.Elements
{
    public class SliderUiElement : UiElement
    {
        public float Value, MinValue, MaxValue;
        public bool IntValuesOnly;
        public Action<float> OnValueChanged;
    }
}
