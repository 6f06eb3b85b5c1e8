/*
 * The three media kinds that ApiHelper maps Renvetec media types onto.
 */
namespace Assets.Scripts.API
{
    public enum MediaType
    {
        Movie,
        TVShowEpisode,
        Custom
    }
}
