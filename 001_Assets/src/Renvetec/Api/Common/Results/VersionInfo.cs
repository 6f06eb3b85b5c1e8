/*
 * One available version: its version string and its channel.
 */
namespace Renvetec.Api.Common.Results
{
    public class VersionInfo
    {
        public string Version { get; set; }

        public VersionChannel Channel { get; set; }
    }
}
