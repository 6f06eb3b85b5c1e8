using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    /// <summary>
    /// One menu bar entry: builds its item for a context and tells when it shows there.
    /// </summary>
    public interface IMenuBarOption
    {
        MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type);

        Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type);
    }
}
