/*
 * Describes the slideshow speed control as its own item type with an empty label and no click
 * handler set here, and makes it visible in every context and mode.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SlideshowSpeedOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.SlideshowSpeedButton,
                Label = "",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-vu3-96x96",
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // Returns true on each call without reading any state.
            return () =>
            {
                return true;
            };
        }    
    }
}
