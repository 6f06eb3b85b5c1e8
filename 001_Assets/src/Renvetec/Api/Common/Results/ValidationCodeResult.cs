/*
 * Holds nothing but an ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class ValidationCodeResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}
