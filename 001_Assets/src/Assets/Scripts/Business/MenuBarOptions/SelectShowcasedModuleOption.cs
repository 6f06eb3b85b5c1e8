/*
 * Offers a button that selects the showcased module, shown only for one main-menu layout while the
 * showcase menu has focus on a module or on the showcase itself. Visibility is a closure evaluated
 * on each query, so changes in mode, connection or focus take effect without rebuilding the item.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SelectShowcasedModuleOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Modules.SelectShowcasedModule",
                OnClick = RootController.Instance.MenuBar.SelectShowcasedModule,
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-favorite-96x96",
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                var currentBehaviourMode = RenvetecBusiness.Instance.CurrentBehaviour;
                if (currentBehaviourMode == RenvetecBehaviourModeEnum.ReadOnly)
                {
                    return false;
                }
                if (RenvetecBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }

                // The setting is a string compared with the enum member's name, so it must match
                // that name exactly, case included. When it differs, && skips both focus queries.
                return RenvetecBusiness.Instance.Settings.MainMenuVariation == MainMenuVariation.GoogleTV.ToString()
                       && (ShowcaseMenuComponent.Instance.IsFocusOnModule() ||
                           ShowcaseMenuComponent.Instance.IsFocusOnShowcase());
            };
        }
    }
}
