/*
 * Request for one media's details, identified by its Guid Id, together with the API key.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Request media details for the current Renvetec Collection")]
    public class MediaRequest
    {
        public Guid ApiKey { get; set; }

        public Guid Id { get; set; }
    }
}
