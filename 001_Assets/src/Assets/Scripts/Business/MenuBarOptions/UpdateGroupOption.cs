/*
 * Builds the button that edits a custom group, whose label key refers to renaming. It is offered
 * only on a custom group button while online and outside read-only and Integrator modes.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class UpdateGroupOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.RenameGroup",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-edit-96x96",
                OnClick = RootController.Instance.MenuBar.UpdateGroup,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // Each call rereads the singleton, so a switch to offline or to a restricted mode
            // hides the button on the next query.
            return () =>
            {
                if (RenvetecBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }

                var currentBehaviourMode = RenvetecBusiness.Instance.CurrentBehaviour;
                // There is no default branch, so modes other than the two listed continue to the
                // context test.
                switch (currentBehaviourMode)
                {
                    case RenvetecBehaviourModeEnum.ReadOnly:
                    case RenvetecBehaviourModeEnum.Integrator:
                        return false;
                }

                switch (context)
                {
                    // Every other context, including movie and series buttons, returns false.
                    case MenuBarContextsEnum.CustomGroupButton:
                        return true;
                    default:
                        return false;
                }
            };
        }    
    }
}
