using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The sort choice of the media center. Each menu, by name, keeps the sort picked for it;
    /// picking a sort reloads the menu it was picked for.
    /// </summary>
    public class SortComponent : MonoBehaviour
    {
        public Popup Popup;

        private readonly Dictionary<string, string> _sortByMenu = new Dictionary<string, string>();
        private string _menuName;
        private MenuComponent _menu;

        private void Awake()
        {
            var values = Enum.GetNames(typeof(SortMethods)).ToDictionary(k => k, k => (object)("SortMethods." + k));
            Popup.Fill(values, "SortFilter.Title");
            Popup.SelectedValueChanged += OnSortChanged;
        }

        /// <summary>
        /// Makes the menu the one the sort applies to, and shows the sort kept for its name
        /// (ByPosition the first time).
        /// </summary>
        public void Init(string menuName, MenuComponent menu)
        {
            _menuName = menuName;
            _menu = menu;

            string key;
            if (menuName == null || !_sortByMenu.TryGetValue(menuName, out key))
            {
                key = SortMethods.ByPosition.ToString();
            }

            Popup.SetSelectedKey(key, true);
        }

        /// <summary>
        /// The buttons in the order of the sort kept for the menu's name; ByPosition, and the
        /// dates the buttons do not carry, keep the server's order.
        /// </summary>
        public IEnumerable<Renvetec.Api.Common.Button> Sort(string menuName, IEnumerable<Renvetec.Api.Common.Button> buttons)
        {
            string key;
            if (menuName == null || !_sortByMenu.TryGetValue(menuName, out key))
            {
                return buttons;
            }

            switch ((SortMethods)Enum.Parse(typeof(SortMethods), key))
            {
                case SortMethods.ByNameASC: return buttons.OrderBy(b => b.Text, StringComparer.CurrentCultureIgnoreCase);
                case SortMethods.ByNameDESC: return buttons.OrderByDescending(b => b.Text, StringComparer.CurrentCultureIgnoreCase);
                case SortMethods.ByDurationASC: return buttons.OrderBy(b => b.Duration ?? 0);
                case SortMethods.ByDurationDESC: return buttons.OrderByDescending(b => b.Duration ?? 0);
                case SortMethods.ByRatingASC: return buttons.OrderBy(b => b.Rating100);
                case SortMethods.ByRatingDESC: return buttons.OrderByDescending(b => b.Rating100);
                default: return buttons;
            }
        }

        private void OnSortChanged(string key)
        {
            if (_menuName == null)
            {
                return;
            }

            _sortByMenu[_menuName] = key;

            if (_menu != null)
            {
                _menu.Reload();
            }
        }
    }
}
