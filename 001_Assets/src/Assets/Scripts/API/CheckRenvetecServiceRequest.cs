/*
 * Request body holding only the caller's API key as a Guid.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Check if Renvetec Service app status on the player")]
    public class CheckRenvetecServiceRequest
    {
        public Guid ApiKey { get; set; }
    }
}
