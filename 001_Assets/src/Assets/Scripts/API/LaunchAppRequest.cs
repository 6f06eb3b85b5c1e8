/*
 * Request naming an application to launch, together with the API key.
 */
using System;

namespace Assets.Scripts.API
{
    public class LaunchAppRequest
    {
        public Guid ApiKey { get; set; }
        public string ApplicationName { get; set; }
    }
}
