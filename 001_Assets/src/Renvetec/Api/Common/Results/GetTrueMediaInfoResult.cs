/*
 * Carries an ErrorCode and a TechnicalInfo object.
 */
namespace Renvetec.Api.Common.Results
{
    public class GetTrueMediaInfoResult
    {
        public ErrorCode ErrorCode { get; set; }

        public TechnicalInfo TechnicalInfo { get; set; }
    }
}
