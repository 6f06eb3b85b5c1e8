/*
 * Holds nothing but an ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class PressResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}
