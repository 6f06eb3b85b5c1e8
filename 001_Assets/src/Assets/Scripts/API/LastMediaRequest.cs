/*
 * Last-playback request body whose single field is the API key.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Get informations about last media playback")]
    public class LastMediaRequest
    {
        public Guid ApiKey { get; set; }
    }
}
