/*
 * Shows the button that turns child mode on, only when parental control is configured and not yet
 * active. Its checks mirror the disable option with the active test inverted, so the two never
 * appear together. When parental control is not configured, both stay hidden, and the offline
 * flag, the mode and the context are never consulted.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class EnableChildModeOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.EnableChildMode",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-mode-enfant-96x96",
                OnClick = RootController.Instance.MenuBar.EnableChildMode,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (!RenvetecBusiness.Instance.IsParentalControlConfigured)
                    return false;

                if (RenvetecBusiness.Instance.IsParentalControlActive)
                    return false;

                return true;
            };
        }
    }
}
