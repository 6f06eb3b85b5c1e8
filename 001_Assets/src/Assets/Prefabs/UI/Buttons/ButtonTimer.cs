/*
 * Counts down on a Button, shows the remaining seconds in a Text, and invokes the button's onClick
 * when the time runs out. Init must be called before Start, which otherwise throws; Start then
 * records the start time and, when no Text was supplied, falls back to the button's child Text.
 * Each Update recomputes the remainder from Time.time and refreshes the label; when
 * CancelOnAnyPress is set, any key press zeroes the remainder without clicking.
 */
using System;
using Assets.Scripts.Models.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Prefabs.UI.Buttons
{
    [RequireComponent(typeof(Button))]
    public class ButtonTimer : MonoBehaviour
    {
        public bool CancelOnAnyPress = true;
        public Text CountDownText;
        public float Timer;

        private float _startTime;
        private float _curr;
        private Button _targetButton;
        private string _initialText;

        private string _countdownText;
        private bool _isInit;

        private void Start()
        {
            if (!_isInit)
            {
                throw new Exception("NOT INITED ERROR");
            }

            _startTime = Time.time;
            _curr = Timer;
            _targetButton = GetComponent<Button>();

            if (CountDownText == null)
            {
                CountDownText = _targetButton.GetComponentInChildren<Text>();
                // _initialText is captured only for this fallback Text; a Text supplied through
                // Init leaves it null, so at zero that label is hidden rather than restored.
                _initialText = CountDownText.text;
            }
        }

        public void Init(ButtonTimerModel buttonTimerModel)
        {
            Timer = buttonTimerModel.TimerValue;
            CancelOnAnyPress = buttonTimerModel.CancelOnAnyButtonPress;
            _countdownText = buttonTimerModel.CountDownLabel;
            CountDownText = buttonTimerModel.CountDownTarget;
            _isInit = true;
        }

        private void Update()
        {
            if (_curr <= 0)
            {
                return;
            }

            _curr = Timer - (Time.time - _startTime);

            UpdateTimer();

            if (_curr <= 0)
            {
                TimerEnd();
            }

            if (CancelOnAnyPress && Input.anyKeyDown)
            {
                CancelTimer();
            }
        }

        private void CancelTimer()
        {
            _curr = 0;
            UpdateTimer();
        }

        private void UpdateTimer()
        {
            if (CountDownText != null)
            {
                if (_curr > 0)
                {
                    // The "0" format rounds to whole seconds, so a label "Play in {0}" with 4.6
                    // seconds left shows "Play in 5".
                    CountDownText.text = string.Format(_countdownText, _curr.ToString("0"));
                    CountDownText.gameObject.SetActive(true);
                }
                else
                {
                    if (string.IsNullOrEmpty(_initialText))
                    {
                        CountDownText.gameObject.SetActive(false);
                    }
                    else
                    {
                        CountDownText.text = _initialText;
                    }
                }
            }
        }

        private void TimerEnd()
        {
            if (_targetButton.onClick != null)
            {
                _targetButton.onClick.Invoke();
            }
        }

        /// <summary>
        /// Remaining seconds; after a natural expiry this can be slightly negative, while a cancel
        /// leaves exactly zero.
        /// </summary>
        public float TimerState
        {
            get { return _curr; }
        }
    }
}
