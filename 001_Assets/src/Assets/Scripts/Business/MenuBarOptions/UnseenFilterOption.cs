/*
 * Provides the toggle that filters a list to unseen items, mirroring the seen filter: state and
 * handler come from the menu bar controller, and visibility comes from the last menu component.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class UnseenFilterOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "SortFilter.Unseen",
                OnToggleValueChange = RootController.Instance.MenuBar.UnseenValueChanged,
                IsOn = RootController.Instance.MenuBar.IsUnSeenOn,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // With no recorded component, the && stops before CanFilter and the toggle hides.
                // Both filter toggles share this test, so they are visible under the same
                // conditions.
                return RenvetecController.Instance.LastMenuComponent != null &&
                   RenvetecController.Instance.LastMenuComponent.CanFilter;
            };
        } 
    }
}
