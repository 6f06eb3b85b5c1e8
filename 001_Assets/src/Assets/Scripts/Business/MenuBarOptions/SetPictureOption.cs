/*
 * Supplies the change-picture button for media items and groups, with a visibility rule that is
 * recomputed whenever the menu bar queries it. The click handler is bound to the menu bar
 * controller at creation. The returned closure reads the offline flag and behaviour mode from the
 * business singleton on each call and then tests the captured context.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SetPictureOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.ChangePicture",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-changer-image-96x96",
                OnClick = RootController.Instance.MenuBar.SetPictureSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The gates run offline, then mode, then context, and the first one that fails returns
            // false; an offline session hides the button even on a MovieSynopsis.
            return () =>
            {
                if (RenvetecBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }

                var currentBehaviourMode = RenvetecBusiness.Instance.CurrentBehaviour;
                switch (currentBehaviourMode)
                {
                    case RenvetecBehaviourModeEnum.ReadOnly:
                    case RenvetecBehaviourModeEnum.Integrator:
                        return false;
                }

                // Every mode except read-only and Integrator reaches this switch. These are the
                // same ten contexts the seen and unseen buttons accept, though those buttons still
                // show in Integrator mode.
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
