using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// A touch receiver that tells short from long presses, by mouse over it or by the submit key
    /// while it is selected, and only while its view has the focus.
    /// </summary>
    public class TouchReceiverButton : TouchReceiver, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Seconds a press must last to count as long.
        /// </summary>
        public float LongPressDelay = 0.8f;

        /// <summary>
        /// Released before the long-press delay.
        /// </summary>
        public Action OnShortPressAction;

        /// <summary>
        /// Released after the long-press delay.
        /// </summary>
        public Action OnLongPressAction;

        /// <summary>
        /// Raised as soon as a press reaches the long-press delay, before the release.
        /// </summary>
        public Action OnDirectLongPress;

        public TouchButtonState TouchState { get; private set; }

        private bool _hovered;
        private bool _pressed;
        private bool _pressedByKey;
        private float _pressTime;
        private bool _mouseWasDown;

        public void OnPointerEnter(PointerEventData eventData)
        {
            _hovered = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _hovered = false;
        }

        private void Update()
        {
            // Only a mouse button going down over the button starts a press.
            bool mouseDown = Input.GetMouseButton(0);
            bool mouseWentDown = mouseDown && !_mouseWasDown;
            _mouseWasDown = mouseDown;

            if (!_pressed)
            {
                TouchState = TouchButtonState.Neutral;
                if (!IsFocused())
                    return;

                bool selected = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
                if (selected && Input.GetKeyDown(KeyCode.Return))
                {
                    StartPress(true);
                }
                else if (_hovered && mouseWentDown)
                {
                    StartPress(false);
                }
                return;
            }

            bool held = _pressedByKey ? Input.GetKey(KeyCode.Return) : mouseDown;
            if (held)
            {
                if (TouchState == TouchButtonState.ShortPressed && Time.time - _pressTime >= LongPressDelay)
                {
                    TouchState = TouchButtonState.LongPressed;
                    if (OnDirectLongPress != null)
                        OnDirectLongPress();
                }
                return;
            }

            _pressed = false;
            TouchButtonState state = TouchState;
            TouchState = TouchButtonState.Neutral;
            if (state == TouchButtonState.LongPressed)
            {
                if (OnLongPressAction != null)
                    OnLongPressAction();
            }
            else if (OnShortPressAction != null)
            {
                OnShortPressAction();
            }
        }

        private void StartPress(bool byKey)
        {
            _pressed = true;
            _pressedByKey = byKey;
            _pressTime = Time.time;
            TouchState = TouchButtonState.ShortPressed;
        }

        private bool IsFocused()
        {
            Init();
            return HasFocus == null || HasFocus();
        }
    }
}
