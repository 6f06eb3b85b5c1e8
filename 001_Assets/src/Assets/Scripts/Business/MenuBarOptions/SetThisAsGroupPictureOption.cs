/*
 * Builds the button that makes the selected movie the picture of its group, with visibility
 * limited to movie buttons inside a group. IsVisible returns a closure rather than a value, so
 * each query rereads the connection state and behaviour mode from the business singleton.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SetThisAsGroupPictureOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.SetThisAsGroupPicture",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-changer-image-96x96",
                OnClick = RootController.Instance.MenuBar.SetThisAsGroupPicture,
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
                // There is no default branch, so modes other than read-only and Integrator
                // continue to the context test below.
                switch (currentBehaviourMode)
                {
                    case RenvetecBehaviourModeEnum.ReadOnly:
                    case RenvetecBehaviourModeEnum.Integrator:
                        return false;
                }

                switch (context)
                {
                    // The gates and the single accepted context are the same as in the saga
                    // picture option, so both buttons are visible under exactly the same
                    // conditions.
                    case MenuBarContextsEnum.MovieButtonInGroup:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
