/*
 * Carries an ErrorCode and a separate IsValid flag.
 */
namespace Renvetec.Api.Common.Results
{
    public class TestCredentialResult
    {
        public ErrorCode ErrorCode { get; set; }

        public bool IsValid { get; set; }
    }
}
