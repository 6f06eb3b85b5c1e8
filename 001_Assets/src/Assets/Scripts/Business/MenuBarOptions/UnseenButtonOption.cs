/*
 * Builds the top-bar button that marks the current item as unseen, the counterpart of the seen
 * button, with the same visibility rules. Label, icon and click handler are fixed at creation,
 * while IsVisible returns a closure that rereads the offline flag, behaviour mode and captured
 * context every time it is called.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class UnseenButtonOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.UnSeen",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-nonvu-96x96",
                OnClick = RootController.Instance.MenuBar.UnseenSelected,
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

                // Only read-only is excluded, so Integrator mode still shows the button when
                // online.
                var currentBehaviourMode = RenvetecBusiness.Instance.CurrentBehaviour;
                if (currentBehaviourMode == RenvetecBehaviourModeEnum.ReadOnly)
                {
                    return false;
                }

                // The ten accepted contexts cover series, seasons, episodes, movies and custom
                // items. For example, SearchMediaButton falls to default and gives false.
                switch (context)
                {
                    case MenuBarContextsEnum.TvShowButton:
                    case MenuBarContextsEnum.CustomGroupButton:
                    case MenuBarContextsEnum.TVShowEpisodeButton:
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                    case MenuBarContextsEnum.TvShowSeasonButton:
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                    case MenuBarContextsEnum.MovieButton:
                    case MenuBarContextsEnum.CustomButton:
                    case MenuBarContextsEnum.CustomSynopsis:
                        return true;
                    default:
                        return false;
                }
            };
        } 
    }
}
