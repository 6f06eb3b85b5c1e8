/*
 * Codes naming menus, as plain values numbered from 0.
 */
namespace Renvetec.Api.Common
{
    public enum MenuCode
    {
        Movie,
        TVEpisode,
        MireVideo,
        Trinnov,
        search,
    }
}
