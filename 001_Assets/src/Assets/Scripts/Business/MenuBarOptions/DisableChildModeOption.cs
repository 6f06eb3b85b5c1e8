/*
 * Shows the button that turns child mode off, and only while parental control is both configured
 * and active. It pairs with the enable option, whose predicate requires the opposite active state,
 * so once parental control is configured exactly one of the two buttons is visible. Neither
 * depends on the offline flag, the behaviour mode or the context.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class DisableChildModeOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.DisableChildMode",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-mode-enfant-96x96",
                OnClick = RootController.Instance.MenuBar.DisableChildMode,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (!RenvetecBusiness.Instance.IsParentalControlConfigured)
                    return false;

                if (!RenvetecBusiness.Instance.IsParentalControlActive)
                    return false;

                return true;
            };
        }
    }
}
