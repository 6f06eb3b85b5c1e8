/*
 * Holds nothing but an ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class SaveDatabaseInCloudResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}
