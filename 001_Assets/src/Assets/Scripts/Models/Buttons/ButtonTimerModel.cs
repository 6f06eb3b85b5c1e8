using UnityEngine.UI;

namespace Assets.Scripts.Models.Buttons
{
    /// <summary>
    /// Settings of a button that clicks itself when its countdown ends.
    /// </summary>
    public class ButtonTimerModel
    {
        /// <summary>
        /// Seconds before the click.
        /// </summary>
        public float TimerValue { get; set; }

        public bool CancelOnAnyButtonPress { get; set; }

        /// <summary>
        /// Text shown with the seconds left.
        /// </summary>
        public string CountDownLabel { get; set; }

        /// <summary>
        /// Where the countdown shows; null for the button's own text.
        /// </summary>
        public Text CountDownTarget { get; set; }
    }
}
