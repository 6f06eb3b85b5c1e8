namespace Assets.Scripts.Business.CrossBarEnums
{
    /// <summary>
    /// Where the menu bar was opened from; each context gets its own panels and items.
    /// </summary>
    public enum MenuBarContextsEnum
    {
        MenuView,
        MenuButton,
        MovieButton,
        MovieButtonInGroup,
        MovieSynopsis,
        TvShowButton,
        TvShowSeasonButton,
        TVShowEpisodeButton,
        TVShowEpisodeSynopsis,
        CustomButton,
        CustomGroupButton,
        CustomSynopsis,
        CategoryButton,
        FirstLetterMenu,
        BonusVideoButton,
        BonusCategoryButton,
        MediaModuleButtonOn,
        MediaModuleOn,
        SearchView,
        SearchMediaButton,
        MireVideo,
        Trinnov,

        // The movie tiles name the same two contexts differently.
        FileInGroupButton = MovieButtonInGroup,
        TvShowFolderEpisode = MovieButtonInGroup,
        FileNotInGroupButton = MovieButton,
        TvShowEpisode = MovieButton
    }
}
