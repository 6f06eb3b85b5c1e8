/*
 * Popup for entering a note value capped at 100 through typed digit sequences. Start subscribes to
 * the key listener: the first digit starts the note, later digits append, and a third digit forces
 * completion. On termination the value is capped and focus moves to the save button. Update fills
 * the timer image from the listener's normalized timer, and Save raises OnSave. Callers wait on
 * WaitForClose, which ends when the object is destroyed, and Unregister detaches the handlers.
 */
using Assets.Scripts.Controllers;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Components.EditMedia
{
	public class NotePopupComponent : MonoBehaviour
	{
		[SerializeField] private InputField _noteInputField;
		[SerializeField] private Button _cancelButton;
		[SerializeField] private Button _saveButton;
		[SerializeField] private GameObject _cancelContainer;
		[SerializeField] private Image _timer;
		[SerializeField] private GameObject _timerContainer;
		[SerializeField] private Text _numbersHint;
		[SerializeField] private NumbersFocusSelectable _numbersFocusSelectable;

		private string _note;

		/// <summary>
		/// Raised by Save with the field text parsed and capped at 100, or with 0 when the text
		/// does not parse.
		/// </summary>
		public event Action<int> OnSave;

		private bool _isDisposed;

		private void Start()
		{
			// The field is not edited directly; digits arrive through the key listener events
			// subscribed below.
			_noteInputField.interactable = false;
			_cancelContainer.SetActive(false);
			_timerContainer.gameObject.SetActive(true);
			_numbersHint.gameObject.SetActive(true);
			_numbersFocusSelectable.gameObject.SetActive(true);
			// Handlers added here are removed only by Unregister.
			RootController.Instance.KeyListener.OnSequenceStarted += StartSequence;
			RootController.Instance.KeyListener.OnSequenceUpdated += UpdateSequence;
			RootController.Instance.KeyListener.OnSequenceTerminated += TerminateSequence;
			RootController.Instance.KeyListener.OnVerifyAuthorizedInput += VerifyInput;

			// Focusing the digit selectable starts its blinking until a sequence begins.
			EventSystem.current.SetSelectedGameObject(_numbersFocusSelectable.gameObject);
		}

		public void InitNote(int note)
		{
			// Resets the listener timer and empties the timer image before showing the starting
			// value.
			RootController.Instance.KeyListener.ResetTimer();
			_timer.fillAmount = 0;
			_note = note.ToString();
			_noteInputField.text = _note;
		}

		/// <summary>
		/// Takes the absolute value and caps it at 100, so -150 gives 100 and 42 stays 42; text
		/// that is not an integer becomes 0.
		/// </summary>
		private void VerrifyNote()
		{
			if(Int32.TryParse(_noteInputField.text, out int note))
			{
				_noteInputField.text = Math.Min(Math.Abs(note), 100).ToString();
			}
			else
			{
				_noteInputField.text = "0";
			}
		}

		private void Update()
		{
			// The ?. chain yields null only when the controller or its key listener is missing,
			// and in that case the image stays empty.
			if (RootController.Instance?.KeyListener?.GetNormalizedTimer() != null)
			{
				float timer = RootController.Instance.KeyListener.GetNormalizedTimer();
				if(timer == 0)
				{
					_timer.fillAmount = timer;
				}else
				{
					// Shows time remaining: a normalized timer of 0.25 fills 0.75 of the image.
					_timer.fillAmount = 1 - RootController.Instance.KeyListener.GetNormalizedTimer();
				}
			}
			else
			{
				_timer.fillAmount = 0;
			}
		}

		/// <summary>
		/// Passed to the listener as OnVerifyAuthorizedInput; input is accepted only if it parses
		/// as an Int32, so "7" passes and "a" does not.
		/// </summary>
		public bool VerifyInput(string input)
		{
			if (Int32.TryParse(input, out int note))
			{
				return true;
			}
			return false;
		}

		public void Save()
		{
			// Completes any sequence in progress before the field text is read.
			RootController.Instance.KeyListener.ForceCompleted();
			if(!Int32.TryParse(_noteInputField.text, out int note))
			{
				note = 0;
			}
			OnSave?.Invoke(Math.Min(note, 100));
		}

		private void StartSequence(string input)
		{
			// The first digit replaces the previous note rather than appending to it, and blinking
			// stops while typing.
			_note = input;
			_noteInputField.text = _note;
			_numbersFocusSelectable.isBlinkingAllowed = false;
		}

		private void UpdateSequence(string input)
		{
			_note += input;
			// A third digit ends the sequence at once, so 1, 0, 0 gives "100"; shorter input waits
			// for the listener to finish it.
			if(_note.Length > 2)
			{
				_noteInputField.text = _note;
				RootController.Instance.KeyListener.ForceCompleted();
			}
			else
			{
				_noteInputField.text = _note;
			}
		}

		private void TerminateSequence()
		{
			// Caps the typed value at 100, so "250" shows as "100", then restores blinking and
			// moves selection to the save button.
			_noteInputField.text = Math.Min(Int32.Parse(_note), 100).ToString();
			_numbersFocusSelectable.isBlinkingAllowed = true;
			EventSystem.current.SetSelectedGameObject(_saveButton.gameObject);
		}

		public void Unregister()
		{
			RootController.Instance.KeyListener.OnSequenceStarted -= StartSequence;
			RootController.Instance.KeyListener.OnSequenceUpdated -= UpdateSequence;
			RootController.Instance.KeyListener.OnSequenceTerminated -= TerminateSequence;
			RootController.Instance.KeyListener.OnVerifyAuthorizedInput -= VerifyInput;
		}

		private void OnDestroy()
		{
			// Lets WaitForClose end at its next check.
			_isDisposed = true;
		}

		public IEnumerator WaitForClose()
		{
			while (!_isDisposed)
			{
				yield return null;
			}
		}
	}
}
