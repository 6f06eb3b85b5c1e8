/*
 * Provides the button whose click runs the menu bar's StartScas handler. Visibility ignores the
 * context, so the option appears wherever the item is used, as long as the session is online and
 * the mode is not ReadOnly. Integrator mode keeps it.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class IdentifyOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.SCRAP",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-analyser-96x96",
                OnClick = RootController.Instance.MenuBar.StartScas,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {

                if (RenvetecBusiness.Instance.Configuration.IsOffline) return false;

                var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                if (behaviour == RenvetecBehaviourModeEnum.ReadOnly)
                    return false;

                return true;
            };
        }
    }
}
