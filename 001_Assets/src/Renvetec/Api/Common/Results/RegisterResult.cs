/*
 * Holds nothing but an ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class RegisterResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}
