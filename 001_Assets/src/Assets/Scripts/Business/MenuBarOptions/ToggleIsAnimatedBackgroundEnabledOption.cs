/*
 * Builds a toggle that switches animated backgrounds on or off, shown only on episode and movie
 * synopsis views. On each call, the visibility closure runs four checks in order: online, animated
 * backgrounds available, not read-only, then context.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class ToggleIsAnimatedBackgroundEnabledOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "ContextMenu.ToggleIsAnimatedBackgroundEnabled",
                OnToggleValueChange = RootController.Instance.MenuBar.IsAnimatedBackgroundEnabledValueChanged,
                IsOn = RootController.Instance.MenuBar.IsAnimatedBackgroundEnabled,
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

                // A new helper is created on every visibility query. The availability check runs
                // before the mode check, so it is still consulted when the mode is read-only.
                var animatedBackgroundHelper = new AnimatedBackgroundHelper();
                if (!animatedBackgroundHelper.IsAnimatedBackgroundsAvailable())
                {
                    return false;
                }
        
                var currentBehaviourMode = RenvetecBusiness.Instance.CurrentBehaviour;
                if (currentBehaviourMode == RenvetecBehaviourModeEnum.ReadOnly)
                {
                    return false;
                }

                // Integrator and other non-read-only modes reach here. An online MovieSynopsis
                // with backgrounds available gives true; a MovieButton gives false.
                switch (context)
                {
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                    case MenuBarContextsEnum.MovieSynopsis:
                        return true;
                    default:
                        return false;
                }
            };
        }    
    }
}
