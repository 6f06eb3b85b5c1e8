/*
 * Playback request naming only the media Guid, together with the API key.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Start the playback")]
    public class StartVideoRequest
    {
        public Guid ApiKey { get; set; }

        public Guid MediaId { get; set; }
    }
}
