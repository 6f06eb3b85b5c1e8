/*
 * Playback request that carries a full connection, namely auth key, collection, server ip and
 * port, alongside the media id, a database path and a Renvetec.Api.Common.Folder. Its connection
 * fields mirror ConnectionDetailsResult.
 */
using System;
using System.ComponentModel;
using Renvetec.Api.Common;

namespace Assets.Scripts.API
{
    [Description("Start the playback")]
    public class StartVideoExRequest
    {
        public Guid ApiKey { get; set; }

        public Guid AuthKey { get; set; }

        public string Collection { get; set; }

        public string Ip { get; set; }

        public int Port { get; set; }

        public Guid MediaId { get; set; }

        public string DatabasePath { get; set; }

        public Renvetec.Api.Common.Folder Folder { get; set; }
    }
}
