/*
 * Provides a download button bound to UpdateZmc. It is shown in any context when online, outside
 * read-only and Integrator modes, and when an update is reported available.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers.UpdateHelpers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class UpdateZmcOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.UpdateZmc",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-download-96x96",
                OnClick = RootController.Instance.MenuBar.UpdateZmc,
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
                // Modes not listed fall out of the switch to the availability check.
                switch (currentBehaviourMode)
                {
                    case RenvetecBehaviourModeEnum.ReadOnly:
                    case RenvetecBehaviourModeEnum.Integrator:
                        return false;
                }

                // Called only after the connection and mode gates pass, and called again on every
                // visibility query rather than once when the item is built.
                return UpdateHelper.IsUpdateAvailable();
            };
        }
    }
}
