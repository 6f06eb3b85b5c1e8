/*
 * Supplies the generic delete button for media entries across movie views, TV show views and media
 * modules. GetMenuBarItem wires the button to DeleteSelected, which the group delete option
 * shares. IsVisible returns a closure that checks, in order, the offline flag, the behaviour mode
 * and the context.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class DeleteMediaOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.Delete",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-delete2-96x96",
                OnClick = RootController.Instance.MenuBar.DeleteSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // Offline mode is tested first, so no other state is read while there is no
                // connection.
                if (RenvetecBusiness.Instance.Configuration.IsOffline)
                    return false;

                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly || behaviour == RenvetecBehaviourModeEnum.Integrator)
                    return false;

                // Nine contexts show the button. The two search contexts are absent, so a search
                // result offers edit and subtitle download but no deletion.
                switch (context)
                {
                    case MenuBarContextsEnum.MovieButton:                    
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                    case MenuBarContextsEnum.TvShowButton:
                    case MenuBarContextsEnum.TVShowEpisodeButton:
                    case MenuBarContextsEnum.TvShowSeasonButton:
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                    case MenuBarContextsEnum.MediaModuleButtonOn:
                    case MenuBarContextsEnum.MediaModuleOn:
                        return true;
                    default:
                        return false;
                };
            };
        }
    }
}
