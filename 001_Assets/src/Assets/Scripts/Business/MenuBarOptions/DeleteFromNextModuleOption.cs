/*
 * Builds the showcase-menu button that removes an entry from the next module, along with the
 * predicate that decides when it may appear. Unlike the group and media delete options, this one
 * does not block Integrator mode. Only ReadOnly mode, offline use or a main menu variation other
 * than showcase hide it.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class DeleteFromNextModuleOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {            
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Modules.DeleteFromNext",
                OnClick = RootController.Instance.MenuBar.DeleteFromNextModule,
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-delete2-96x96",
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly)
                    return false;

                // The variation setting is a string, so it is compared with the enum member's
                // name, and any other value, including null, hides the button.
                if (RenvetecBusiness.Instance.Configuration.IsOffline ||
                    RenvetecBusiness.Instance.Settings.MainMenuVariation != (MainMenuVariation.showcase).ToString())
                    return false;

                // The null check guards the IsNextMenu call. With no last menu component, or one
                // that is not a next menu, visibility falls through to the showcase focus test
                // below.
                if (RenvetecController.Instance.LastMenuComponent != null && RenvetecController.Instance.LastMenuComponent.IsNextMenu())
                    return true;

                return (ShowcaseMenuComponent.Instance.IsCurrentShowcaseNextModule() && ShowcaseMenuComponent.Instance.IsFocusOnShowcase());
            };
        }
    }
}
