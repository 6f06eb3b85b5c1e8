/*
 * Holds the menu bar layout as one static array of panel descriptions, read through
 * MenuBarPanelLayouts. Each panel pairs a title and an icon path with two flags and the
 * MenuBarItemsEnum values it lists. The layout is data only: nothing in this class acts on it.
 */
using Assets.Scripts.Business.CrossBarEnums;

namespace Assets.Scripts.Models.MenuBar
{
    /// <summary>
    /// Layout of the menu bar: its panels in order and the items each one holds. Each option
    /// decides for itself whether it shows in a given context.
    /// </summary>
    public static class MenuBarModel
    {
        /// <summary>
        /// Plain data with public fields. A field left out of an initializer keeps its default:
        /// false for the two flags, null for the strings and Items.
        /// </summary>
        public class MenuBarPanelLayout
        {
            public string Title;
            /// <summary>
            /// A resource path without a file extension; every panel's icon sits under
            /// ContextualViews/icons/96x96.
            /// </summary>
            public string IconResources;
            /// <summary>
            /// Set on the Media and Modules panels only; the Display and Application panels leave
            /// it false.
            /// </summary>
            public bool IsContextualPanel;
            /// <summary>
            /// True on the first panel only, so exactly one panel in the table asks for the
            /// starting focus.
            /// </summary>
            public bool HasFocusOnStart;
            public MenuBarItemsEnum[] Items;
        }

        /// <summary>
        /// Four panels, in the order Media, Modules, Display, Application. Every one sets Items, so
        /// no entry has a null array.
        /// </summary>
        public static readonly MenuBarPanelLayout[] MenuBarPanelLayouts =
        {
            new MenuBarPanelLayout
            {
                // Titles are dotted names that all share the CrossBar prefix.
                Title = "CrossBar.Media",
                IconResources = "ContextualViews/icons/96x96/icones-barre-plus",
                IsContextualPanel = true,
                HasFocusOnStart = true,
                Items = new[]
                {
                    MenuBarItemsEnum.SeenButton,
                    MenuBarItemsEnum.UnseenButton,
                    MenuBarItemsEnum.EditMedia,
                    MenuBarItemsEnum.ForceMediainfo,
                    MenuBarItemsEnum.ToggleIsAnimatedBackgroundEnabled,
                    MenuBarItemsEnum.DownloadSubtitles,
                    MenuBarItemsEnum.ShowYoutubeBonus,
                    MenuBarItemsEnum.Identify,
                    MenuBarItemsEnum.SetPicture,
                    MenuBarItemsEnum.SetPictureFromSaga,
                    MenuBarItemsEnum.SetThisAsGroupPicture,
                    MenuBarItemsEnum.GroupItem,
                    MenuBarItemsEnum.DeleteFromGroup,
                    MenuBarItemsEnum.UpdateGroup,
                    MenuBarItemsEnum.DeleteGroup,
                    MenuBarItemsEnum.EditCategory,
                    MenuBarItemsEnum.EditCategoryLinks,
                    MenuBarItemsEnum.DeletePersonalSoundtrack,
                    MenuBarItemsEnum.DeleteMedia
                }
            },
            new MenuBarPanelLayout
            {
                Title = "CrossBar.Modules",
                IconResources = "ContextualViews/icons/96x96/icones-barre-haut-favorite-96x96",
                IsContextualPanel = true,
                Items = new[]
                {
                    MenuBarItemsEnum.SelectShowcasedModule,
                    MenuBarItemsEnum.DisableModule,
                    MenuBarItemsEnum.DeleteFromNextModule
                }
            },
            new MenuBarPanelLayout
            {
                Title = "CrossBar.Display",
                IconResources = "ContextualViews/icons/96x96/icones-barre-haut-sorts-96x96",
                Items = new[]
                {
                    MenuBarItemsEnum.Sort,
                    MenuBarItemsEnum.SeenFilter,
                    MenuBarItemsEnum.UnseenFilter,
                    MenuBarItemsEnum.ToggleAutoUseFourCC
                }
            },
            new MenuBarPanelLayout
            {
                Title = "CrossBar.Application",
                IconResources = "ContextualViews/icons/96x96/icones-barre-haut-settings-96x96",
                Items = new[]
                {
                    MenuBarItemsEnum.Settings,
                    MenuBarItemsEnum.SwitchCollection,
                    MenuBarItemsEnum.EnableChildMode,
                    MenuBarItemsEnum.DisableChildMode,
                    MenuBarItemsEnum.UpdateZmc,
                    MenuBarItemsEnum.Disconnect
                }
            }
        };
    }
}
