/*
 * Supplies the button that groups the selected media and wires it to GroupSelected. The predicate
 * is created once per item but evaluated on demand, reading the offline flag and the behaviour
 * mode each time. ReadOnly and Integrator modes hide it.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class GroupItemOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.GroupItem",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-plus",
                OnClick = RootController.Instance.MenuBar.GroupSelected,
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

                // Only the movie contexts and the two media module contexts qualify, while TV show
                // contexts and search views return false. MovieButtonInGroup is listed, so a movie
                // that is already in a group is offered grouping alongside the remove-from-group
                // option.
                switch (context)
                {
                    case MenuBarContextsEnum.MovieButtonInGroup:                    
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.MovieButton:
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
