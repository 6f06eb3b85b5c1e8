using System.Collections.Generic;

namespace Assets.Scripts.Models.MenuBar
{
    /// <summary>
    /// What the menu bar shows for one opening: its panels, and the item it acts on.
    /// </summary>
    public class MenuBarContext
    {
        public List<MenuBarPanelContext> Panels { get; set; }

        /// <summary>
        /// The selected item the handlers act on (a Button, a menu...), or null.
        /// </summary>
        public object Source { get; set; }
    }
}
