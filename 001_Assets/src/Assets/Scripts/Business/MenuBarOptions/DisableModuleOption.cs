/*
 * Builds the showcase-menu button that disables the selected module. The predicate hides it in
 * ReadOnly mode, when offline, or when the main menu variation string differs from the showcase
 * enum name. Integrator mode is not blocked.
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
    class DisableModuleOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Modules.DisableModule",
                OnClick = RootController.Instance.MenuBar.DisableModule,
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-delete-96x96",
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

                if (RenvetecBusiness.Instance.Configuration.IsOffline ||
                    RenvetecBusiness.Instance.Settings.MainMenuVariation != (MainMenuVariation.showcase).ToString())
                    return false;

                // Both showcase queries must hold: the selected module must not be a legacy one,
                // and focus must be on the module. The && operator skips the focus query when the
                // first query is false.
                return (ShowcaseMenuComponent.Instance.IsCurrentModuleSelectedNotLegacy() && ShowcaseMenuComponent.Instance.IsFocusOnModule());
            };
        }
    }
}
