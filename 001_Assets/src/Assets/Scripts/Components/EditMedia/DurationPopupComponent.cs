/*
 * Lets the user set a duration in hours and minutes by typing digits through the key listener of
 * RootController, while the two input fields only display the result. Start subscribes four
 * handlers to that listener. StartSequence, UpdateSequence and TerminateSequence build the digit
 * string _duration, where the last two digits are minutes and the rest are hours;
 * TerminateSequence caps minutes at 59 and moves focus to the save button. InitDuration fills the
 * fields from seconds, Save turns them back into seconds for OnSave, and WaitForClose lets a
 * coroutine wait until the object is destroyed.
 */
using Assets.Scripts.Controllers;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Components.EditMedia
{
    public class DurationPopupComponent : MonoBehaviour
    {
        [SerializeField]
        private InputField _durationHour;
        [SerializeField]
        private InputField _durationMinute;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField]
        private Button _saveButton;
        [SerializeField]
        private GameObject _cancelContainer;
        [SerializeField]
        private Image _timer;
        [SerializeField]
        private GameObject _timerContainer;
        [SerializeField]
        private Text _numbersHint;
        [SerializeField]
        private NumbersFocusSelectable _numbersFocusSelectable;

        /// <summary>
        /// Digits typed so far, where the last two characters are minutes and the rest are hours;
        /// it is null until a sequence starts or SetDuration runs.
        /// </summary>
        private string _duration;
        private bool _isDisposed;

        /// <summary>
        /// Receives the total duration in seconds.
        /// </summary>
        public event Action<int> OnSave;

        void Start()
        {
            _cancelContainer.SetActive(false);
            _timerContainer.gameObject.SetActive(true);

            // The fields cannot be edited directly, so their text changes only through the key
            // sequence handlers and InitDuration.
            _durationHour.interactable = false;
            _durationMinute.interactable = false;

            _numbersHint.gameObject.SetActive(true);
            _numbersFocusSelectable.gameObject.SetActive(true);

            RootController.Instance.KeyListener.OnSequenceStarted += StartSequence;
            RootController.Instance.KeyListener.OnSequenceUpdated += UpdateSequence;
            RootController.Instance.KeyListener.OnSequenceTerminated += TerminateSequence;
            RootController.Instance.KeyListener.OnVerifyAuthorizedInput += VerifyInput;

            EventSystem.current.SetSelectedGameObject(_numbersFocusSelectable.gameObject);
        }

        public void InitDuration(int durationInSeconds)
        {
            // The listener's timer is reset and the fill is cleared so the timer image starts
            // empty.
            RootController.Instance.KeyListener.ResetTimer();
            _timer.fillAmount = 0;

            var duration = TimeSpan.FromSeconds(durationInSeconds);

            // TimeSpan.Hours excludes whole days, so days are added back and seconds are dropped;
            // 90000 s gives "25" and "00", and 3725 s gives "1" and "02".
            _durationHour.text = ((duration.Hours + duration.Days * 24)).ToString();
            _durationMinute.text = string.Format("{0:D2}", duration.Minutes);
        }

        void Update()
        {
            // The check is false when the RootController instance or its key listener is missing,
            // and the fill then shows empty.
            if (RootController.Instance?.KeyListener?.GetNormalizedTimer() != null)
            {
                var normalizedTimer = RootController.Instance.KeyListener.GetNormalizedTimer();
                // A timer at 0 shows an empty fill; otherwise the fill shows the remaining share,
                // so 0.25 gives 0.75.
                if (normalizedTimer == 0)
                {
                    _timer.fillAmount = normalizedTimer;
                }
                else
                {
                    _timer.fillAmount = 1 - RootController.Instance.KeyListener.GetNormalizedTimer();
                }
            }
            else
            {
                _timer.fillAmount = 0;
            }
        }

        public void Save()
        {
            // The key listener is told to complete any sequence in progress before the fields are
            // read.
            RootController.Instance.KeyListener.ForceCompleted();

            int hour;
            // Empty or non-numeric text counts as 0 here and for minutes below.
            if (!Int32.TryParse(_durationHour.text, out hour))
            {
                hour = 0;
            }

            int minute;
            if (!Int32.TryParse(_durationMinute.text, out minute))
            {
                minute = 0;
            }

            // Hour "2" and minute "75" give 2*3600 + 59*60 = 10740 seconds.
            var finalDuration = hour * 60 * 60 + Math.Min(minute, 59) * 60; //ensure to not exceed 59 minutes

            OnSave?.Invoke(finalDuration);
        }

        #region Keypad handling

        /// <summary>
        /// Only input that parses as an Int32, such as "7", is authorized; "a" is rejected.
        /// </summary>
        public bool VerifyInput(string input)
        {
            return Int32.TryParse(input, out _);
        }

        /// <summary>
        /// Rebuilds the digit string from the fields; hour "1" and minute "7" give "107", and an
        /// empty hour gives "0", so the result is "005".
        /// </summary>
        private void SetDuration()
        {
            Int32.TryParse(_durationMinute.text, out var minute);
            Int32.TryParse(_durationHour.text, out var hour);

            _duration = hour.ToString("0") + Math.Min(minute, 59).ToString("00"); //ensure to not exceed 59 minutes
        }

        /// <summary>
        /// _duration must have at least two characters, or Substring throws; the string built in
        /// TerminateSequence always has at least three.
        /// </summary>
        private void CorrectInputFields()
        {
            _durationMinute.text = _duration.Substring((_duration.Length - 2));
            _durationHour.text = _duration.Substring(0, _duration.Length - 2);
        }

        #region Numbers seq handling

        /// <summary>
        /// The first input starts a new digit string shown entirely as minutes, and blinking stays
        /// off while typing.
        /// </summary>
        private void StartSequence(string input)
        {
            _duration = input;
            _durationMinute.text = _duration;
            _durationHour.text = "";
            _numbersFocusSelectable.isBlinkingAllowed = false;
        }

        private void UpdateSequence(string input)
        {
            // Non-numeric input is ignored and leaves the string unchanged.
            if (!int.TryParse(input, out int segment))
                return;

            _duration += input;

            // This branch is reached only if the sequence started with empty input, since the
            // start already holds one character.
            if (_duration.Length < 2)
            {
                _durationMinute.text = _duration;
                _durationHour.text = "";
            }
            else if (_duration.Length >= 2 && _duration.Length <= 4)
            {
                _durationMinute.text = _duration.Substring((_duration.Length - 2));

                _durationHour.text = _duration.Substring(0, _duration.Length - 2);
            }
            else if (_duration.Length > 4) //stop the sequence once 5 numbers are typed (hour 3 digits + min 2 digits)
            {
                _durationMinute.text = _duration.Substring((_duration.Length - 2));

                _durationHour.text = _duration.Substring(0, _duration.Length - 2);

                RootController.Instance.KeyListener.ForceCompleted();
            }
        }

        /// <summary>
        /// called when the key listener's numbers seq is terminated
        /// </summary>
        private void TerminateSequence()
        {
            // If nothing was typed, the fields keep their current values.
            if (string.IsNullOrWhiteSpace(_duration))
                return;

            // Math.Max handles a single digit; for "5", minute is 5, the empty hour part fails to
            // parse and stays 0, and the string becomes "005".
            Int32.TryParse(_duration.Substring(Math.Max(0, _duration.Length - 2)), out int minute);
            Int32.TryParse(_duration.Substring(0, Math.Max(0, _duration.Length - 2)), out int hour);

            // Leading zeros drop and minutes are capped; "190" becomes hour 1 and minute 59,
            // giving "159".
            _duration = hour.ToString("0") + Math.Min(minute, 59).ToString("00"); //ensure to not exceed 59 minutes
            CorrectInputFields();
            _numbersFocusSelectable.isBlinkingAllowed = true;

            // After typing ends, focus moves to the save button.
            EventSystem.current.SetSelectedGameObject(_saveButton.gameObject);
        }

        /// <summary>
        /// This is the only place the four handlers are removed, because OnDestroy leaves them
        /// attached to the key listener.
        /// </summary>
        public void Unregister()
        {
            RootController.Instance.KeyListener.OnSequenceStarted -= StartSequence;
            RootController.Instance.KeyListener.OnSequenceUpdated -= UpdateSequence;
            RootController.Instance.KeyListener.OnSequenceTerminated -= TerminateSequence;
            RootController.Instance.KeyListener.OnVerifyAuthorizedInput -= VerifyInput;
        }

        #endregion
        #endregion

        #region Popup Lifetime

        void OnDestroy()
        {
            _isDisposed = true;
        }

        public IEnumerator WaitForClose()
        {
            // Yields once per frame until OnDestroy sets the flag.
            while (!_isDisposed)
            {
                yield return null;
            }
        }
        #endregion
    }
}
