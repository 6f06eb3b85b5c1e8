/*
 * Carries an ErrorCode and a Settings object from the Models namespace.
 */
using Renvetec.Api.Common.Models;

namespace Renvetec.Api.Common.Results
{
    public class SettingsResult
    {
        public ErrorCode ErrorCode { get; set; }

        public Settings Settings { get; set; }
    }
}
