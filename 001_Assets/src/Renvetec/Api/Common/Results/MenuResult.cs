/*
 * Carries an ErrorCode and the Menu that was returned.
 */
namespace Renvetec.Api.Common.Results
{
    public class MenuResult
    {
        public ErrorCode ErrorCode { get; set; }

        public Menu Menu { get; set; }
    }
}
