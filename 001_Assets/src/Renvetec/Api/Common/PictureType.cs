/*
 * Picture kinds; Poster is 0, so it is the default.
 */
namespace Renvetec.Api.Common
{
    public enum PictureType
    {
        Poster,
        Background,
    }
}
