/*
 * Collects a date typed digit by digit through the root KeyListener's sequence events. The first
 * key starts a sequence. Later keys append digits that are split into day, month and year fields,
 * and the sequence is forced to complete at eight digits. When the sequence ends, the fields are
 * normalized into a valid date, shown in the current culture's long format, and focus moves to
 * Save. Save raises OnSave with the date's ticks, and WaitForClose lets a caller wait until the
 * popup is destroyed.
 */
using Assets.Scripts.Components.EditMedia;
using Assets.Scripts.Controllers;
using Assets.Scripts.Framework;
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DatePopupComponent : MonoBehaviour
{
    [SerializeField]
    private Text _titleText;

    [SerializeField]
    private InputField _leftInputField;
    [SerializeField]
    private InputField _middleInputField;
    [SerializeField]
    private InputField _rightInputField;
    [SerializeField]
    private Text _finalText;

    [SerializeField]
    private Button _cancelButton;

    [SerializeField]
    private Button _saveButton;

    [SerializeField]
    private Image _timer;

    [SerializeField]
    private Text _numbersHint;

    [SerializeField]
    private NumbersFocusSelectable _numbersFocusSelectable;

    /// <summary>
    /// Raised by Save with the chosen date as a DateTime tick count.
    /// </summary>
    public event Action<long> OnSave;

    /// <summary>
    /// Digits typed in the current key sequence, in day, month, year order.
    /// </summary>
    private string _date;

    /// <summary>
    /// Stays DateTime.MinValue until a typed sequence terminates, so Save raises OnSave only after
    /// that.
    /// </summary>
    private DateTime _finalDate;

    private bool _isDisposed;

    private void Start()
    {
        // The fields are not interactable because they are filled from the KeyListener's
        // sequences, not by typing into them.
        _leftInputField.interactable = false;
        _middleInputField.interactable = false;
        _rightInputField.interactable = false;

        _timer.transform.parent.gameObject.SetActive(true);
        _cancelButton.transform.parent.gameObject.SetActive(false);
        _numbersHint.gameObject.SetActive(true);
        _numbersFocusSelectable.gameObject.SetActive(true);

        this.Register();
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_numbersFocusSelectable.gameObject);
    }

    private void Update()
    {
        // This is null when RootController or its KeyListener is missing, and then the timer image
        // is left unchanged.
        var currentValue = RootController.Instance?.KeyListener?.GetNormalizedTimer();

        if (currentValue != null)
        {
            // Shows the time left as a fill. A normalized value of 0.25 gives 0.75, while 0 gives
            // an empty fill instead of a full one.
            _timer.fillAmount = currentValue == 0 ? 0 : 1 - RootController.Instance.KeyListener.GetNormalizedTimer();
        }
    }

    /// <summary>
    /// aired is a DateTime tick count. It only fills the display and does not set _finalDate.
    /// </summary>
    public void InitDate(long? aired)
    {
        RootController.Instance.KeyListener.ResetTimer();
        _timer.fillAmount = 0;

        if (aired != null)
        {
            DateTime date = new DateTime((long)aired);

            this.UpdateFinalDate(date);
        }
    }

    public void Save()
    {
        // Called before _finalDate is read. If no typed date has been completed, nothing is
        // raised.
        RootController.Instance.KeyListener.ForceCompleted();

        if (_finalDate != DateTime.MinValue)
        {
            OnSave?.Invoke(_finalDate.Ticks);
        }
    }

    public void Register()
    {
        RootController.Instance.KeyListener.OnSequenceStarted += this.StartSequence;
        RootController.Instance.KeyListener.OnSequenceUpdated += this.UpdateSequence;
        RootController.Instance.KeyListener.OnSequenceTerminated += this.TerminateSequence;
        RootController.Instance.KeyListener.OnVerifyAuthorizedInput += this.VerifyInput;
    }

    public void Unregister()
    {
        RootController.Instance.KeyListener.OnSequenceStarted -= this.StartSequence;
        RootController.Instance.KeyListener.OnSequenceUpdated -= this.UpdateSequence;
        RootController.Instance.KeyListener.OnSequenceTerminated -= this.TerminateSequence;
        RootController.Instance.KeyListener.OnVerifyAuthorizedInput -= this.VerifyInput;
    }

    /// <summary>
    /// Returns true only when the input parses as an Int32, such as a digit key.
    /// </summary>
    public bool VerifyInput(string input)
    {
        return Int32.TryParse(input, out int number);
    }

    private void StartSequence(string input)
    {
        // The first input restarts the digit string and clears the other fields and the formatted
        // text.
        _date = input;

        _leftInputField.text = input;
        _middleInputField.text = "";
        _rightInputField.text = "";
        _finalText.text = "";

        // Blinking is off while typing and is turned back on in TerminateSequence.
        _numbersFocusSelectable.isBlinkingAllowed = false;
    }

    private void UpdateSequence(string input)
    {
        _date += input;

        // Splits the digits as two, two, then the rest, into day, month and year. For example,
        // "0103" shows 01 and 03, and "01031999" adds 1999. Eight digits end the sequence at once.
        int wrote = 0;
        if (_date.Length > 0)
        {
            _leftInputField.text = _date.Substring(wrote, Math.Min(2, _date.Length));
            wrote += Math.Min(2, _date.Length);
        }
        if (_date.Length > 2)
        {
            _middleInputField.text = _date.Substring(wrote, Math.Min(2, _date.Length - wrote));
            wrote += Math.Min(2, _date.Length - wrote);
        }
        if (_date.Length > 4)
        {
            _rightInputField.text = _date.Substring(wrote);
        }

        if (_date.Length == 8)
        {
            RootController.Instance.KeyListener.ForceCompleted();
        }
    }

    private void TerminateSequence()
    {
        // Normalizes the typed fields into a valid date, then moves selection to the Save button.
        this.UpdatePopup();
        _numbersFocusSelectable.isBlinkingAllowed = true;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_saveButton.gameObject);
    }

    private void UpdatePopup()
    {
        var date = this.GetValidDate();

        _finalDate = date;

        this.UpdateFinalDate(date);
    }

    private DateTime GetValidDate()
    {
        int year = 1800;
        int month = 1;
        int day = 1;

        // TryParse writes 0 on failure, which replaces the defaults above. A 0 year, month or day
        // is then lifted by the checks below.
        Int32.TryParse(_rightInputField.text, out year);
        Int32.TryParse(_middleInputField.text, out month);
        Int32.TryParse(_leftInputField.text, out day);

        if (year < 1800)
        {
            year = 1800;
        }

        month = Math.Max(1, Math.Min(month, 12));
        // The day is clamped to the month's length after the year and month are fixed. For
        // example, 31/02/2023 becomes 28 February 2023.
        day = Math.Max(1, Math.Min(day, DateTime.DaysInMonth(year, month)));

        return new DateTime(year, month, day);
    }

    private void UpdateFinalDate(DateTime date)
    {
        // The fields are rewritten in normalized, zero-padded form, so a day typed as 5 shows as
        // 05.
        _leftInputField.text = date.ToString("dd");
        _middleInputField.text = date.ToString("MM");
        _rightInputField.text = date.ToString("yyyy");

        // Uses the current language's long date pattern, or falls back to en-US when that culture
        // offers no usable pattern.
        var culture = LanguageDictionary.Current.Culture;
        var format = this.GetDateFormat(culture);

        if (string.IsNullOrWhiteSpace(format))
        {
            culture = new CultureInfo("en-US");
            format = this.GetDateFormat(culture);
        }

        _finalText.text = date.ToString(format, culture);
    }

    private string GetDateFormat(CultureInfo culture)
    {
        foreach (var pattern in culture.DateTimeFormat.GetAllDateTimePatterns('D'))
        {
            // Keeps only patterns with exactly one 'd' character, which skips patterns with a
            // weekday name (dddd) or a two-digit day (dd). Returns null when no pattern matches.
            if (!string.IsNullOrWhiteSpace(pattern) && pattern.Split('d').Length == 2)
            {
                return pattern;
            }
        }

        return null;
    }

    private void OnDestroy()
    {
        _isDisposed = true;
    }

    /// <summary>
    /// Lets a caller's coroutine wait, one frame at a time, until this popup is destroyed.
    /// </summary>
    public IEnumerator WaitForClose()
    {
        while (!_isDisposed)
        {
            yield return null;
        }
    }

    public void SetTitle(string title)
    {
        _titleText.text = title;
    }
}
