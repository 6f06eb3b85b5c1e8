/*
 * Holds nothing but an ErrorCode, for calls with no other data.
 */
namespace Renvetec.Api.Common.Results
{
    public class ErrorCodeResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}
