/*
 * Provides the sort button, whose click opens the sort options and whose visibility follows
 * whether the last recorded menu component supports ordering.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SortOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.SortButton,
                Label = "",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-sorts-96x96",
                OnClick = RootController.Instance.MenuBar.ShowSortOptions,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // The short-circuit && keeps CanOrder from being read when no menu component has
                // been recorded, which hides the button. The test runs on each query, so it tracks
                // changes of component.
                return RenvetecController.Instance.LastMenuComponent != null &&
                   RenvetecController.Instance.LastMenuComponent.CanOrder;
            };
        } 
    }
}
