/*
 * Holds nothing but an ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class IsAliveResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}
