/*
 * Rescrap kinds, with Unknown at zero as the default value.
 */
namespace Assets.Scripts.Business
{
    public enum RescrapTypeEnum
    {
        Unknown,
        MovieToMovie,
        MovieToTVShow,
        TVShowEpisodesToTVShowEpisodes
    }
}
