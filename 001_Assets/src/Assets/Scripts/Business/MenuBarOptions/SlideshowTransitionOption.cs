/*
 * Describes the slideshow transition selector as a dedicated item type with a label key and icon
 * but no click handler set here.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SlideshowTransitionOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.SlideshowTransitionTypeButton,
                Label = "CrossBar.ExplorerTheme",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-transitions-96x96",
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // Visibility is constant: the closure returns true in every context, mode and
            // connection state.
            return () =>
            {
                return true;
            };
        }    
    }
}
