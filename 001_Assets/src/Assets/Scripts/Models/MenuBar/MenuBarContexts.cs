using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Business.MenuBarOptions;

namespace Assets.Scripts.Models.MenuBar
{
    /// <summary>
    /// Registry of the menu bar options, and the builder of a context's panels from them.
    /// </summary>
    public static class MenuBarContexts
    {
        private static readonly Dictionary<MenuBarItemsEnum, IMenuBarOption> Options =
            new Dictionary<MenuBarItemsEnum, IMenuBarOption>();

        /// <summary>
        /// Makes an option available to every context; registering an item again replaces it.
        /// </summary>
        public static void Register(MenuBarItemsEnum item, IMenuBarOption option)
        {
            if (option == null)
            {
                Options.Remove(item);
                return;
            }

            Options[item] = option;
        }

        /// <summary>
        /// A new context on each call, since the bar removes panels from it and sets its source.
        /// Items are built now, so the menu bar must exist; panels with no registered option are
        /// left out.
        /// </summary>
        public static MenuBarContext Get(MenuBarContextsEnum context)
        {
            var panels = new List<MenuBarPanelContext>();

            foreach (MenuBarModel.MenuBarPanelLayout layout in MenuBarModel.MenuBarPanelLayouts)
            {
                List<MenuBarItem> items = layout.Items
                    .Where(item => Options.ContainsKey(item))
                    .Select(item => Options[item].GetMenuBarItem(context, item))
                    .Where(item => item != null)
                    .ToList();

                if (items.Count == 0)
                {
                    continue;
                }

                panels.Add(new MenuBarPanelContext
                {
                    Title = layout.Title,
                    IconResources = layout.IconResources,
                    IsContextualPanel = layout.IsContextualPanel,
                    HasFocusOnStart = layout.HasFocusOnStart,
                    Items = items
                });
            }

            return new MenuBarContext
            {
                Panels = panels
            };
        }
    }
}
