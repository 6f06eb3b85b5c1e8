/*
 * Kinds of menu button; ApiHelper maps Renvetec button types onto these by name.
 */
namespace Assets.Scripts.API
{
    public enum ButtonType
    {
        Menu,
        Movie,
        TVShow,
        TVShowSeason,
        TVShowEpisode,
        CustomGroup,
        Category,
        Custom,
		FirstLetterMenu,
    }
}
