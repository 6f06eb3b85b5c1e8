namespace Renvetec.Api.Common
{
    /// <summary>
    /// A media that the scan reported in error.
    /// </summary>
    public class MediaScas
    {
    }
}
