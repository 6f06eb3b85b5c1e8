/*
 * Builds the generic edit button for selected media and wires it to EditSelected. Its predicate
 * hides the button when offline or in ReadOnly mode but, unlike the delete option, leaves it
 * visible in Integrator mode.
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
    class EditMediaOption : IMenuBarOption
    {
        /// <summary>
        /// The icon path is the same edit icon that the category edit option uses.
        /// </summary>
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.Edit",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-edit-96x96",
                OnClick = RootController.Instance.MenuBar.EditSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (RenvetecBusiness.Instance.Configuration.IsOffline) return false;

                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly)
                    return false;

                // Seven contexts qualify: movie buttons, synopses and grouped movies, the two
                // search contexts, and the two media module contexts. TV show, season and episode
                // contexts are not listed, so they fall to the default and hide the button.
                switch (context)
                {

                    case MenuBarContextsEnum.MovieButton:
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                    case MenuBarContextsEnum.SearchView:
                    case MenuBarContextsEnum.SearchMediaButton:
                    case MenuBarContextsEnum.MediaModuleButtonOn:
                    case MenuBarContextsEnum.MediaModuleOn:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
