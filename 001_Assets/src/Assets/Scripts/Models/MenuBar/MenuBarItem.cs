using System;
using UnityEngine.Events;

namespace Assets.Scripts.Models.MenuBar
{
    /// <summary>
    /// One entry of a menu bar panel. IsVisible is asked again each time the bar opens; a null
    /// test means always shown.
    /// </summary>
    public class MenuBarItem
    {
        public MenuBarItemTypes ItemType { get; set; }

        /// <summary>
        /// Translation key of the text shown.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Bundle path of the icon; empty for items without one.
        /// </summary>
        public string LogoResources { get; set; }

        public Action OnClick { get; set; }

        public Func<bool> IsVisible { get; set; }

        /// <summary>
        /// Toggle items only: the state shown when the item is built, and what a change calls.
        /// </summary>
        public Func<bool> IsOn { get; set; }

        public UnityAction<bool> OnToggleValueChange { get; set; }

        /// <summary>
        /// Input items only: called with the typed text.
        /// </summary>
        public UnityAction<string> OnEndEdit { get; set; }
    }
}
