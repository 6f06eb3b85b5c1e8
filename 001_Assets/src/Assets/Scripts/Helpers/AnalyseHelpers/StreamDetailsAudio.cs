using System;
using System.Xml.Serialization;

namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    [Serializable]
    public class StreamDetailsAudio
    {
        [XmlElement("codec")] public string Format;
        [XmlElement("profile")] public string FormatProfile;
        [XmlElement("language")] public string Language;
        [XmlElement("channels")] public string Channels;

        /// <summary>
        /// Turns the MediaInfo format name into the commercial name shown to the user, e.g.
        /// "AC-3" becomes "Dolby Digital" and a TrueHD track carrying Atmos becomes
        /// "Atmos / TrueHD".
        /// </summary>
        public void UpdateFormat()
        {
            if (string.IsNullOrEmpty(Format))
            {
                return;
            }

            var profile = FormatProfile ?? string.Empty;
            switch (Format.Trim().ToUpperInvariant())
            {
                case "AC-3":
                    Format = "Dolby Digital";
                    break;
                case "E-AC-3":
                    Format = profile.Contains("JOC") ? "Atmos / Dolby Digital Plus" : "Dolby Digital Plus";
                    break;
                case "MLP FBA":
                case "TRUEHD":
                    Format = profile.Contains("16-ch") || profile.Contains("Atmos") ? "Atmos / TrueHD" : "TrueHD";
                    break;
                case "QDESIGN":
                case "QDM2":
                    Format = "Qdesign 2";
                    break;
                case "MPEG AUDIO":
                    Format = profile.Contains("Layer 3") ? "MP3" : "MPEG Audio";
                    break;
            }
        }

        /// <summary>
        /// Turns a channel count into the speaker layout, e.g. "6" becomes "5.1"; other forms
        /// (such as "Object Based / 8") are kept.
        /// </summary>
        public void UpdateChannels()
        {
            int count;
            if (string.IsNullOrEmpty(Channels) || !int.TryParse(Channels.Trim(), out count))
            {
                return;
            }

            switch (count)
            {
                case 1: Channels = "1.0"; break;
                case 2: Channels = "2.0"; break;
                case 3: Channels = "2.1"; break;
                case 6: Channels = "5.1"; break;
                case 7: Channels = "6.1"; break;
                case 8: Channels = "7.1"; break;
            }
        }
    }
}
