using Assets.Scripts.Components.Menu;
using Assets.Scripts.Models;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The scrolling area of a menu, whose rows of buttons belong to that menu.
    /// </summary>
    public class ScrollRectComponent : MonoBehaviour
    {
        private MenuComponent _scrollMenuParent;

        /// <summary>
        /// The menu the rows belong to; the nearest one up the hierarchy when not set.
        /// </summary>
        public MenuComponent ScrollMenuParent
        {
            get
            {
                if (_scrollMenuParent == null)
                    _scrollMenuParent = GetComponentInParent<MenuComponent>();
                return _scrollMenuParent;
            }
            set { _scrollMenuParent = value; }
        }

        /// <summary>
        /// The theme settings of the menu, given to each button of the rows.
        /// </summary>
        public MenuSettings MenuSettings { get; set; }
    }
}
