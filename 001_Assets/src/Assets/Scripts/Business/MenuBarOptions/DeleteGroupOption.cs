/*
 * Defines the button that deletes a whole custom group. It is shown only on a custom group button,
 * while online, and outside ReadOnly and Integrator modes. Its click handler is the same
 * DeleteSelected used by the media delete option, so the MenuBar side decides what the current
 * selection is. The predicate returned by IsVisible is evaluated again on each call rather than
 * being fixed when the item is built.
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
    class DeleteGroupOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.DeleteGroup",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-delete-96x96",
                OnClick = RootController.Instance.MenuBar.DeleteSelected,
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

                // Every context other than the custom group button returns false here, including a
                // movie inside a group.
                switch (context)
                {
                    case MenuBarContextsEnum.CustomGroupButton:
                        return true;
                    default:
                        return false;
                };
            };
        }
    }
}
