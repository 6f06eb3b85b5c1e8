/*
 * Provides a toggle for automatic FourCC use that is visible everywhere; its state and change
 * handler come from the menu bar controller.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class ToggleAutoUseFourCCOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // IsOn is wrapped in a lambda that looks up RootController.Instance.MenuBar on every
            // read, whereas the change handler is bound to the instance present when this item is
            // built.
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "ContextMenu.ToggleAutoUseFourCC",
                OnToggleValueChange = RootController.Instance.MenuBar.ToggleAutoUseFourCCChanged,
                IsOn = () => { return RootController.Instance.MenuBar.AutoUseFourCC();},
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                return true;
            };
        }    
    }
}
