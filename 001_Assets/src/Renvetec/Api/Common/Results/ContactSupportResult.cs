/*
 * Holds nothing but an ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class ContactSupportResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}
