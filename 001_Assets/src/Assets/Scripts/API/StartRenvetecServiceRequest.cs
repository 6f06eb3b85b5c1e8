/*
 * Service-start request body that carries only the caller's API key.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Start Renvetec Service if not started yet")]
    public class StartRenvetecServiceRequest
    {
        public Guid ApiKey { get; set; }
    }
}
