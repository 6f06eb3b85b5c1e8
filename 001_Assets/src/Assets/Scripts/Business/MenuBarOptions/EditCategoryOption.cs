/*
 * Offers editing of a category from its category button. The predicate hides the button when
 * offline or in ReadOnly or Integrator mode. Otherwise it shows the button only for the
 * CategoryButton context, so media and group contexts never offer it.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;
using Button = Renvetec.Api.Common.Button;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class EditCategoryOption : IMenuBarOption
    {
        /// <summary>
        /// IsVisible is stored as a delegate rather than a bool, so the menu bar can query it again
        /// later and pick up a change of mode or connection without rebuilding the item.
        /// </summary>
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CustomCategory.EditCategory",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-edit-96x96",
                OnClick = RootController.Instance.MenuBar.EditCategory,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (RenvetecBusiness.Instance.Configuration.IsOffline) return false;

                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly || behaviour == RenvetecBehaviourModeEnum.Integrator)
                    return false;

                switch (context)
                {
                    case MenuBarContextsEnum.CategoryButton:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
