using Assets.Scripts.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    /// <summary>
    /// Row that binds a SliderUiElement to a Slider plus a typed-in value field, keeping both in
    /// step.
    /// </summary>
    public class SliderComponent : ElementComponent
    {
        private SliderUiElement _sliderUiElement;

        public Slider Slider;
        public Text MinValueCaption;
        public Text MaxValueCaption;
        public InputField Inputfield;

        public Action<float> OnUpdate;

        /// <summary>
        /// Init runs here as well, so a row placed in the scene is set up without an outside call.
        /// </summary>
        private void Start()
        {
            Init();

            Inputfield.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            Inputfield.contentType = InputField.ContentType.DecimalNumber;
        }

        public override void Init()
        {
            // Any other element type leaves the row untouched; base.Init is skipped too.
            _sliderUiElement = UiElement as SliderUiElement;
            if (_sliderUiElement == null)
            {
                return;
            }

            base.Init();

            // Fresh event objects drop listeners from an earlier Init, so calling Init twice does
            // not stack handlers.
            Inputfield.onEndEdit = new InputField.SubmitEvent();
            Slider.onValueChanged = new Slider.SliderEvent();

            Slider.minValue = _sliderUiElement.MinValue;
            Slider.maxValue = _sliderUiElement.MaxValue;
            Slider.wholeNumbers = _sliderUiElement.IntValuesOnly;

            MinValueCaption.text = _sliderUiElement.MinValue.ToString("F");
            MaxValueCaption.text = _sliderUiElement.MaxValue.ToString("F");

            // Typed text is clamped to the slider range by the Slider, and the field shows the value
            // kept; text that is not a number throws in Convert.ToDecimal.
            Inputfield.onEndEdit.AddListener(val => { Slider.value = (float)Convert.ToDecimal(val); Inputfield.text = Slider.value.ToString("F"); });
            // Writing the field here does not loop back, since onEndEdit fires only when the user
            // finishes editing.
            Slider.onValueChanged.AddListener(val => Inputfield.text = val.ToString("F"));

            if (_sliderUiElement.OnValueChanged != null)
            {
                Slider.onValueChanged.AddListener(_sliderUiElement.OnValueChanged.Invoke);
            }

            // Set last so the listeners above fire once; the field shows the starting value with
            // two decimals even when the slider already held it.
            Slider.value = _sliderUiElement.Value;
            Inputfield.text = Slider.value.ToString("F");
        }

        public override Selectable MainSelectable => Slider;
    }
}
