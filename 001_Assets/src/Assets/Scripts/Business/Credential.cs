namespace Assets.Scripts.Business
{
    /// <summary>
    /// Saved log-in for a network host or share, keyed in the configuration by host or path.
    /// </summary>
    public class Credential
    {
        public string User { get; set; }

        public string CryptedPassword { get; set; }

        public string SharedFolder { get; set; }

        /// <summary>
        /// True when the host was typed in by hand rather than found on the network.
        /// </summary>
        public bool IsHostNameManual { get; set; }
    }

    /// <summary>
    /// A user name and password pair to try on a share; two pairs with the same values are equal.
    /// </summary>
    public struct UserCredential
    {
        public string User;

        public string CryptedPassword;
    }
}
