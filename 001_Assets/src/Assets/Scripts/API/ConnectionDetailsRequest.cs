/*
 * Login-details request body that carries just the caller's API key.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Get user's login details")]
    public class ConnectionDetailsRequest
    {
        public Guid ApiKey { get; set; }
    }
}
