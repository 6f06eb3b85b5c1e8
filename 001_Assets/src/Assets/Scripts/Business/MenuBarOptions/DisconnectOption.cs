/*
 * Provides the logout button, which the predicate hides only in Integrator mode. The check ignores
 * the offline flag, ReadOnly mode and the context, so in every other mode the button stays
 * available wherever the item is used.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class DisconnectOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.Disconnect",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-logout-96x96",
                OnClick = RootController.Instance.MenuBar.Disconnect,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.Integrator)
                    return false;

                return true;
            };
        }
    }
}
