/*
 * Builds the button that sets a picture from the saga, offered only on a movie button shown inside
 * a group. GetMenuBarItem fixes the label, icon and click handler, and IsVisible returns a closure
 * that rechecks connection, behaviour mode and the captured context on each call.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SetPictureFromSagaOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.SetPictureFromSaga",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-changer-image-96x96",
                OnClick = RootController.Instance.MenuBar.SetPictureFromSagaSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (RenvetecBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }

                var currentBehaviourMode = RenvetecBusiness.Instance.CurrentBehaviour;
                // Only read-only and Integrator are rejected here; other modes fall through to the
                // context switch because there is no default branch.
                switch (currentBehaviourMode)
                {
                    case RenvetecBehaviourModeEnum.ReadOnly:
                    case RenvetecBehaviourModeEnum.Integrator:
                        return false;
                }

                // Example: when online and in a mode other than read-only or Integrator,
                // MovieButton gives false and MovieButtonInGroup gives true.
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
