/*
 * Builds the button that opens bonus video content for a title, shown for series, episodes, search
 * results and movies while online and not read-only. The click handler is bound to the current
 * menu bar controller when the item is built, and the visibility closure reevaluates its three
 * checks each time it is invoked.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class ShowYoutubeBonusOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.YoutubeBonusContent",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-bonus",
                OnClick = RootController.Instance.MenuBar.ShowYoutubeBonus,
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
                // Only read-only is excluded here, so Integrator mode still shows the button.
                if (currentBehaviourMode == RenvetecBehaviourModeEnum.ReadOnly)
                {
                    return false;
                }

                // Unlike the seen and picture buttons, this list includes SearchMediaButton and
                // leaves out seasons, custom groups and custom items. For example,
                // TvShowSeasonButton gives false.
                switch (context)
                {
                    case MenuBarContextsEnum.TvShowButton:
                    case MenuBarContextsEnum.TVShowEpisodeButton:
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                    case MenuBarContextsEnum.SearchMediaButton:
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                    case MenuBarContextsEnum.MovieButton:
                        return true;
                    default:
                        return false;
                }
            };
        }    
    }
}
