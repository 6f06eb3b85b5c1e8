/*
 * Supplies the button for editing the categories linked to a media entry. GetMenuBarItem gives it
 * the associated-categories icon and the EditCategoryLinks handler. IsVisible returns a predicate
 * that reads live state each time it runs and requires an online session, a mode other than
 * ReadOnly or Integrator, and a media context.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class EditCategoryLinksOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.EditCategoryLinks",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-edit-associated-categories",
                OnClick = RootController.Instance.MenuBar.EditCategoryLinks,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // This check comes first, so an offline session never sees the option, even in a
                // qualifying context.
                if (RenvetecBusiness.Instance.Configuration.IsOffline) return false;

                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly || behaviour == RenvetecBehaviourModeEnum.Integrator)
                    return false;

                // The context list matches the one for media deletion: movie buttons and synopses,
                // grouped movies, TV show, season and episode contexts, and the two MediaModule
                // contexts. The search contexts are excluded.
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
