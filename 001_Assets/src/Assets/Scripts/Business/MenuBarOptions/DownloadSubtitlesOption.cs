/*
 * Defines the button that downloads subtitles for the selected media. Its predicate is evaluated
 * lazily and hides the button when offline or in ReadOnly mode. Integrator mode can still use it.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class DownloadSubtitlesOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.DownloadSubtitle",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-download-96x96",
                OnClick = RootController.Instance.MenuBar.DownloadSubtitleSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // Offline is checked before the behaviour mode, so an offline session hides the
                // button whatever the mode.
                if (RenvetecBusiness.Instance.Configuration.IsOffline) return false;

                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly)
                    return false;

                // Only movie contexts qualify, and the search view and search results count among
                // them. TV show contexts and media modules fall to the default branch and get no
                // subtitle download.
                switch (context)
                {
                    case MenuBarContextsEnum.MovieButton:
                    case MenuBarContextsEnum.SearchView:
                    case MenuBarContextsEnum.SearchMediaButton:
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
