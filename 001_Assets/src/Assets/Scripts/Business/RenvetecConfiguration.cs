using System;
using System.Collections.Generic;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// What the application keeps on the device between runs (BusinessPath.ConfigurationPath):
    /// connection, language, playback choices, saved share log-ins and the help sequences already
    /// shown.
    /// </summary>
    public class RenvetecConfiguration
    {
        public RenvetecConfiguration()
        {
            Credentials = new Dictionary<string, Credential>();
            SequenceStates = new Dictionary<string, bool>();
            CustomRemoteCommands = new Dictionary<string, string>();
            KnowedUsers = new List<string>();
            SlideshowSpeed = SlideshowSpeedEnum.Normal;
        }

        // Connection
        public bool IsOffline { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string ServerName { get; set; }
        public UdpMessage.ServerRuntimeType ServerRuntimeType { get; set; }
        public string Email { get; set; }
        public Guid AuthKey { get; set; }
        public string LastCollectionUsed { get; set; }
        public string LastCollectionUsedAlias { get; set; }

        /// <summary>
        /// Account and collection of the last online sign-in, used to sign in offline.
        /// </summary>
        public Guid CacheAuthKey { get; set; }
        public string CacheCollection { get; set; }

        /// <summary>
        /// E-mails of the accounts that already signed in on this device.
        /// </summary>
        public List<string> KnowedUsers { get; set; }

        // Display
        public string LastCultureUsed { get; set; }
        public string ThemeVariation { get; set; }
        public OverscanConfiguration OverscanConfig { get; set; }
        public bool UseTradeshowScreenSaver { get; set; }
        public int LastGlobalAlertIndex { get; set; }

        // Playback
        public bool AutoUseFourCC { get; set; }
        public bool RepeatVideo { get; set; }
        public bool ShuffleMusicMode { get; set; }
        public bool PlaylistMusic { get; set; }
        public SlideshowSpeedEnum SlideshowSpeed { get; set; }

        // Parental control
        public string ParentalControlPinCode { get; set; }
        public bool ParentalControlActive { get; set; }

        // Stored as plain dictionaries so that they are written with the rest.
        public Dictionary<string, Credential> Credentials { get; set; }
        public Dictionary<string, bool> SequenceStates { get; set; }
        public Dictionary<string, string> CustomRemoteCommands { get; set; }

        /// <summary>
        /// The saved log-in for a host or share, or null. Keys are compared without case.
        /// </summary>
        public Credential GetCredential(string key)
        {
            if (string.IsNullOrEmpty(key) || Credentials == null)
                return null;

            Credential credential;
            return Credentials.TryGetValue(NormalizeKey(key), out credential) ? credential : null;
        }

        /// <summary>
        /// Saves or replaces the log-in for a host or share. The caller saves the configuration.
        /// </summary>
        public void AddCredentials(string key, Credential credential)
        {
            if (string.IsNullOrEmpty(key))
                return;
            if (Credentials == null)
                Credentials = new Dictionary<string, Credential>();

            Credentials[NormalizeKey(key)] = credential;
        }

        public bool IsSequenceDone(string sequence)
        {
            bool done;
            return SequenceStates != null && SequenceStates.TryGetValue(sequence, out done) && done;
        }

        public void UpdateSequenceState(string sequence, bool done)
        {
            if (SequenceStates == null)
                SequenceStates = new Dictionary<string, bool>();

            SequenceStates[sequence] = done;
        }

        /// <summary>
        /// The key sequence the user assigned to a remote command, or null when it has none.
        /// </summary>
        public string GetCustomRemoteCommands(string command)
        {
            string value;
            if (CustomRemoteCommands == null || command == null || !CustomRemoteCommands.TryGetValue(command, out value))
                return null;
            return value;
        }

        /// <summary>
        /// An empty value removes the customisation of the command.
        /// </summary>
        public void SetCustomRemoteCommands(string command, string value)
        {
            if (command == null)
                return;
            if (CustomRemoteCommands == null)
                CustomRemoteCommands = new Dictionary<string, string>();

            if (string.IsNullOrEmpty(value))
                CustomRemoteCommands.Remove(command);
            else
                CustomRemoteCommands[command] = value;
        }

        private static string NormalizeKey(string key)
        {
            return key.Trim().ToUpperInvariant();
        }
    }
}
