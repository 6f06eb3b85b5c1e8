/*
 * Provides the toggle that filters a list to seen items. Its state and change handler come from
 * the menu bar controller, and it is visible only when the last menu component allows filtering.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SeenFilterOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "SortFilter.Seen",
                OnToggleValueChange = RootController.Instance.MenuBar.SeenValueChanged,
                IsOn = RootController.Instance.MenuBar.IsSeenOn,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // The null test short-circuits, so CanFilter is read only when a menu component
                // has been recorded; with none, the toggle is hidden.
                return RenvetecController.Instance.LastMenuComponent != null &&
                   RenvetecController.Instance.LastMenuComponent.CanFilter;
            };
        }    
    }
}
