using System;

namespace Assets.Scripts.Models.Popups
{
    /// <summary>
    /// One answer button of a question popup: its text (a translation key), whether it starts
    /// selected, whether choosing it closes the popup, and what it does.
    /// </summary>
    public class SimpleFlexibleAnswerModel
    {
        public string AnswerValue { get; set; }

        public bool DefaultSelected { get; set; }

        public bool DestroyOnSelect { get; set; }

        public Action OnSelected { get; set; }
    }
}
