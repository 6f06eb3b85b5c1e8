using System;

namespace Renvetec.Api.Common.Results
{
    public class AuthResult
    {
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// The account's authentication key.
        /// </summary>
        public Guid Key { get; set; }
    }
}
