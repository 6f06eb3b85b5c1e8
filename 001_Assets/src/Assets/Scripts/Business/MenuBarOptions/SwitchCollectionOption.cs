/*
 * Builds the button that swaps to another collection server, visible in any context as long as the
 * app is online and not in Integrator mode.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SwitchCollectionOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.SwapCollection",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-change-collection",
                OnClick = RootController.Instance.MenuBar.SwapServer,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (RenvetecBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }
                var currentBehaviourMode = RenvetecBusiness.Instance.CurrentBehaviour;
                // Unlike most sibling options, read-only mode is not rejected here, so a read-only
                // online session still shows the button.
                if (currentBehaviourMode == RenvetecBehaviourModeEnum.Integrator)
                {
                    return false;
                }
                // Context plays no part; every online, non-Integrator state reaches this line.
                return true;
            };
        }
    }
}
