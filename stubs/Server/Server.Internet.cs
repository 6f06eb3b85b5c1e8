// Stand-in for the media server, the cloud API and the plain web hosts: the internet taken down,
// for runs that need it unreachable while the media server on the local network still answers.
using System.Net;

namespace ServerStandIn
{
    public partial class Server
    {
        /// <summary>True: a request to a host named rather than addressed (the cloud and the plain
        /// web hosts) has its connection closed without an answer.</summary>
        public bool InternetDown { get; set; }

        private bool Unreachable(string host)
        {
            IPAddress address;
            return InternetDown && !IPAddress.TryParse(host, out address);
        }
    }
}
