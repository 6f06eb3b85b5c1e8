/*
 * Builds the menu-bar button that removes a movie from its group. GetMenuBarItem packs a label
 * key, an icon path, a click handler and a visibility check into a MenuBarItem, and IsVisible
 * supplies that check as a deferred predicate. The predicate reads the offline flag and the
 * current behaviour mode each time it runs, so the button follows state changes made after the
 * item is built.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class DeleteFromGroupOption : IMenuBarOption
    {
        /// <summary>
        /// The OnClick method group binds to the MenuBar instance that RootController holds when
        /// this method runs, not to the one present at click time.
        /// </summary>
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.DeleteFromGroup",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-delete-96x96",
                OnClick = RootController.Instance.MenuBar.DeletefromGroup,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (RenvetecBusiness.Instance.Configuration.IsOffline)
                    return false;

                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly || behaviour == RenvetecBehaviourModeEnum.Integrator)
                    return false;

                switch (context)
                {
                    case MenuBarContextsEnum.MovieButtonInGroup:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
