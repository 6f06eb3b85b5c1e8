/*
 * Gives each menu bar option one value, and the options are listed in alphabetical order.
 */
namespace Assets.Scripts.Business.CrossBarEnums
{
    /// <summary>
    /// One value per menu bar option; each name is its option class name without "Option".
    /// </summary>
    public enum MenuBarItemsEnum
    {
        /// <summary>
        /// The values start at zero, so DeleteFromGroup is 0 and UpdateZmc, the 34th name, is 33;
        /// inserting a name shifts every later value.
        /// </summary>
        DeleteFromGroup,
        DeleteFromNextModule,
        DeleteGroup,
        DeleteMedia,
        DeletePersonalSoundtrack,
        DisableChildMode,
        DisableModule,
        Disconnect,
        DownloadSubtitles,
        EditCategoryLinks,
        EditCategory,
        EditMedia,
        EnableChildMode,
        ForceMediainfo,
        GroupItem,
        Identify,
        SeenButton,
        SeenFilter,
        SelectShowcasedModule,
        SetPictureFromSaga,
        SetPicture,
        SetThisAsGroupPicture,
        Settings,
        ShowYoutubeBonus,
        SlideshowSpeed,
        SlideshowTransition,
        Sort,
        SwitchCollection,
        ToggleAutoUseFourCC,
        ToggleIsAnimatedBackgroundEnabled,
        UnseenButton,
        UnseenFilter,
        UpdateGroup,
        UpdateZmc
    }
}
