using System.Collections.Generic;

namespace Assets.Scripts.Models.MenuBar
{
    /// <summary>
    /// One panel of the menu bar: a title and icon on the horizontal row, its items on the
    /// vertical one.
    /// </summary>
    public class MenuBarPanelContext
    {
        public string Title { get; set; }

        public string IconResources { get; set; }

        public List<MenuBarItem> Items { get; set; }

        /// <summary>
        /// Panels about the selected item; they are the only ones kept when the bar opens for
        /// contextual actions only.
        /// </summary>
        public bool IsContextualPanel { get; set; }

        public bool HasFocusOnStart { get; set; }
    }
}
