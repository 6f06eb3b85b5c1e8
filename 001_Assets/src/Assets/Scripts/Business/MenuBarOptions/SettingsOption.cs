/*
 * Provides the settings button in the top bar, visible whenever the app is online and the
 * behaviour mode is neither read-only nor Integrator. Visibility does not vary by context, so
 * every context that passes those two checks shows the button.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SettingsOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.Settings",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-settings-96x96",
                OnClick = RootController.Instance.MenuBar.ShowSettings,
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
                // With no default branch, every other mode falls out of the switch and reaches the
                // final true; an offline session is rejected before this point.
                switch (currentBehaviourMode)
                {
                    case RenvetecBehaviourModeEnum.ReadOnly:
                    case RenvetecBehaviourModeEnum.Integrator:
                        return false;
                }

                return true;
            };
        }
    }
}
