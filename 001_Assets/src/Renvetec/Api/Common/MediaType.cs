namespace Renvetec.Api.Common
{
    public enum MediaType
    {
        Movie,
        TVShowEpisode,
        Custom,

        // Second name of the same value.
        TvShow = TVShowEpisode,
    }
}
