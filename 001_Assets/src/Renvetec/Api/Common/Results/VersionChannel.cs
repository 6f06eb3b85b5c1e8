/*
 * Release channels a version can belong to; Stable is 0.
 */
namespace Renvetec.Api.Common.Results
{
    public enum VersionChannel
    {
        Stable,
        Developement,
    }
}
