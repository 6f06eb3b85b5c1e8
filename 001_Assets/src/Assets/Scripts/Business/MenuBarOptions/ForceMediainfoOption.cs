/*
 * Adds a button that forces media information to be fetched again for the synopsis being shown. To
 * be visible, it needs the player plugin to report media info support, an online session, a mode
 * other than ReadOnly, and a movie, episode or custom synopsis context.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class ForceMediainfoOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.ForceMediaInfo",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-media-info",
                OnClick = () =>
                {
                    // The menu bar is closed before the retrieval starts. CurrentSynopsis is read
                    // at click time, not when the item is built.
                    RootController.Instance.MenuBar.Close();
                    RenvetecController.Instance.CurrentSynopsis.ForceRetrieveMediaInfo();
                },
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // A new bridge is created on every evaluation of the predicate, and the plugin
                // test runs before the offline and mode checks.
                var plugin = new RenvetecPluginFirmwareBridge();
                if (!plugin.IsPlayerMediaInfoAvailable()) return false;

                if (RenvetecBusiness.Instance.Configuration.IsOffline) return false;

                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly)
                    return false;

                switch (context)
                {
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.CustomSynopsis:
                        return true;
                    default:
                        return false;
                };
            };
        }
    }
}
