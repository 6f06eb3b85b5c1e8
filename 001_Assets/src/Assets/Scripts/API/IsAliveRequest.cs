/*
 * Server-status request body that carries just the caller's API key.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Get server status")]
    public class IsAliveRequest
    {
        public Guid ApiKey { get; set; }
    }
}
