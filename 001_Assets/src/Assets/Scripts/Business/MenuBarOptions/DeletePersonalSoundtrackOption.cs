/*
 * Offers removal of a personal soundtrack from the selected button. Unlike most options here,
 * visibility ignores the context argument and inspects the menu bar's context source instead. The
 * option appears only when that source is a Button with a non-empty PersonalSoundtrackId, the
 * session is online and the mode is not ReadOnly.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class DeletePersonalSoundtrackOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem()
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.DeletePersonalSoundtrack",
                LogoResources = "ContextualViews/icons/96x96/icones-barre-haut-delete-96x96",
                OnClick = RootController.Instance.MenuBar.DeletePersonalSoundtrackForSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                object sourceValue = RootController.Instance.MenuBar.Context.Source;

                // The as cast yields null both when the source is null and when it is some other
                // type, and both cases end in the else branch.
                Renvetec.Api.Common.Button sourceModule = sourceValue as Renvetec.Api.Common.Button;

                if (sourceModule != null)
                {
                    if (RenvetecBusiness.Instance.Configuration.IsOffline) return false;

                    var behaviour = RenvetecBusiness.Instance.CurrentBehaviour;
                    if (behaviour == RenvetecBehaviourModeEnum.ReadOnly)
                        return false;

                    // A null id and an empty id both hide the option.
                    if (!string.IsNullOrEmpty(sourceModule.PersonalSoundtrackId))
                        return true;
                    return false;
                }
                else
                {
                    return false;
                };
            };
        }
    }
}
