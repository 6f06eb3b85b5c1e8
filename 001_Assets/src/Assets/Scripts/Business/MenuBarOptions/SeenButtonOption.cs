/*
 * Builds the top-bar button that marks the current item as seen and pairs it with a visibility
 * rule. GetMenuBarItem fixes the label, icon and click handler at creation. IsVisible hands back a
 * closure that rereads the offline flag, the behaviour mode and the captured context every time
 * the bar asks whether to show the button.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SeenButtonOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The click handler is bound to whichever MenuBar instance exists at this moment, so
            // that instance must already be set when the item is built.
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.Seen",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-vu-96x96",
                OnClick = RootController.Instance.MenuBar.SeenSelected,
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
                if (currentBehaviourMode == RenvetecBehaviourModeEnum.ReadOnly)
                {
                    return false;
                }

                // Any mode other than read-only, Integrator included, reaches this list. An online
                // MovieButton context gives true; a context outside the list gives false.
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
