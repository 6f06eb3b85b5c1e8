/*
 * Carries an ErrorCode and a Versions array, each entry a version string with its channel.
 */
namespace Renvetec.Api.Common.Results
{
    public class AvailableVersionResult
    {
        public ErrorCode ErrorCode { get; set; }

        public VersionInfo[] Versions { get; set; }
    }
}
