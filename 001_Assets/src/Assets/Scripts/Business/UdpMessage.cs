namespace Assets.Scripts.Business
{
    /// <summary>
    /// Announcement a media server sends on the local network.
    /// </summary>
    public class UdpMessage
    {
        /// <summary>
        /// What kind of server runtime sent the announcement.
        /// </summary>
        public enum ServerRuntimeType
        {
            Unknown,
            Renvetec
        }
    }
}
