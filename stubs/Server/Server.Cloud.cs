// Stand-in for the media server, the cloud API and the plain web hosts: the cloud taken down, for
// runs that need it unreachable while the other hosts still answer.
using System;

namespace ServerStandIn
{
    public partial class Server
    {
        /// <summary>The host of the application's cloud client (RenvetecCloudClient).</summary>
        public const string CloudHost = "cloud.mediacenter.example";

        /// <summary>True: every request to the cloud host gets 503 (kept in Received all the same).</summary>
        public bool CloudDown { get; set; }

        private bool Refuses(string host)
        {
            return CloudDown && string.Equals(host, CloudHost, StringComparison.OrdinalIgnoreCase);
        }
    }
}
