using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Components.EditMedia
{
    /// <summary>
    /// A button that shows a text, gives it back when clicked, and tells when it gains or loses
    /// the selection.
    /// </summary>
    public class CustomButton : Button
    {
        /// <summary>
        /// Called with the button's text.
        /// </summary>
        public event Action<string> OnClick;

        public event Action OnSelected;

        public event Action OnDeselected;

        private string _value;
        private bool _listening;
        private bool _wasSelected;

        public void SetText(string value)
        {
            _value = value;
            Text text = GetComponentInChildren<Text>();
            if (text != null)
                text.text = value;
        }

        private void Update()
        {
            if (!_listening)
            {
                onClick.AddListener(Clicked);
                _listening = true;
            }

            bool selected = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
            if (selected == _wasSelected)
                return;

            _wasSelected = selected;
            if (selected)
            {
                if (OnSelected != null)
                    OnSelected();
            }
            else if (OnDeselected != null)
            {
                OnDeselected();
            }
        }

        private void Clicked()
        {
            if (OnClick != null)
                OnClick(_value);
        }
    }
}
