/*
 * Playback-state request body holding only the API key Guid.
 */
using System;

namespace Assets.Scripts.API
{
    public class IsPlayingRequest
    {
        public Guid ApiKey { get; set; }
    }
}
