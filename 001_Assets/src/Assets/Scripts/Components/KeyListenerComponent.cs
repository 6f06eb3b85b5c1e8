/*
 * Groups keystrokes into timed sequences. The first key that OnVerifyAuthorizedInput accepts
 * starts a sequence, and later accepted keys update it and restart the timer. Once more than
 * _overtime seconds pass without one, OnSequenceTerminated fires and the state resets.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class KeyListenerComponent : MonoBehaviour
    {
        public event Action OnSequenceTerminated;
        public event Action<string> OnSequenceStarted;
        public event Action<string> OnSequenceUpdated;
        public event Func<string, bool> OnVerifyAuthorizedInput;

        [SerializeField]
        private float _overtime = 2f;

        private bool _started;
        private float _timer;

        private void Start()
        {
            _started = false;
            _timer = 0f;
        }

        private void Update()
        {
            if (_started)
            {
                _timer += Time.deltaTime;
            }

            // Input is handled before the timeout check, so a key in the same frame resets the
            // timer and keeps the sequence alive.
            if (Input.anyKeyDown && !string.IsNullOrWhiteSpace(Input.inputString))
            {
                InputTriggered();
            }

            if (_timer > _overtime)
            {
                if (OnSequenceTerminated != null) OnSequenceTerminated();

                _started = false;
                _timer = 0f;
            }
        }

        private void InputTriggered(string input = null)
        {
            if (string.IsNullOrWhiteSpace(input)) input = Input.inputString;

            // With no verifier subscribed, every key is ignored and no sequence ever starts.
            if (OnVerifyAuthorizedInput == null) return;
            if (!OnVerifyAuthorizedInput(input)) return;

            if (!_started)
            {
                if (OnSequenceStarted != null) OnSequenceStarted(input);
                _started = true;
            }
            else if (_timer < _overtime)
            {
                if (OnSequenceUpdated != null) OnSequenceUpdated(input);
            }

            _timer = 0f;
        }

        public void ForceCompleted()
        {
            if (OnSequenceTerminated != null) OnSequenceTerminated();

            _timer = 0f;
            _started = false;
        }

        /// <summary>
        /// Fraction of the allowed pause used so far, e.g. 1 s of the default 2 s gives 0.5; it
        /// stays 0 while no sequence runs.
        /// </summary>
        public float GetNormalizedTimer()
        {
            return _timer / _overtime;
        }

        public void ResetTimer()
        {
            _timer = 0f;
            _started = false;
        }
    }
}
