using System.Linq;
using System.Text;
using Assets.Scripts.Helpers;
using Renvetec.Api.Common;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Turns technical values into the names of the pictures that show them: the technical logos
    /// of the synopsis ("component/Themes/Logos/{kind}/{value}") and the quality headers of the
    /// tiles ("component/Themes/Headers/{name}").
    /// </summary>
    public static class Converter
    {
        private const string LogosPath = "component/Themes/Logos/";
        private const string HeadersPath = "component/Themes/Headers/";

        /// <summary>
        /// The resource path of the logo for one field of the technical information, or null when
        /// the field is empty (or, for the resolution, "0" = SD, which shows nothing). The value is
        /// lower-cased and its other characters turned into dashes: AudioChannels "5.1" gives
        /// "component/Themes/Logos/AudioChannels/5-1".
        /// </summary>
        public static string GetImagePathFromType(TechnicalInfo technicalInfo, LogoType logoType)
        {
            if (technicalInfo == null)
            {
                return null;
            }

            string folder;
            string value;
            switch (logoType)
            {
                case LogoType.VideoAspectRatio:
                    folder = "AspectRatio";
                    value = technicalInfo.VideoAspectRatio;
                    // Matroska files say "2.35.1" for "2.35:1".
                    if (value != null && value.EndsWith(".1"))
                    {
                        value = value.Substring(0, value.Length - 2) + ":1";
                    }
                    break;
                case LogoType.AudioCodec:
                    folder = "AudioCodec";
                    value = GetBestAudioCodecMatch(technicalInfo.AudioCodec, technicalInfo.AudioFormatProfile);
                    break;
                case LogoType.AudioChannels:
                    folder = "AudioChannels";
                    value = technicalInfo.AudioChannels;
                    break;
                case LogoType.Container:
                    folder = "Container";
                    value = technicalInfo.Container;
                    break;
                case LogoType.VideoCodec:
                    folder = "VideoCodec";
                    value = technicalInfo.VideoCodec;
                    break;
                case LogoType.VideoColorDepth:
                    folder = "ColorDepth";
                    value = technicalInfo.VideoColorDepth.HasValue ? technicalInfo.VideoColorDepth.Value + "-bit" : null;
                    break;
                case LogoType.VideoFramerate:
                    folder = "Framerate";
                    value = technicalInfo.VideoFramerate;
                    break;
                case LogoType.VideoResolution:
                    folder = "Resolution";
                    value = technicalInfo.VideoDefinition == "0" ? null : technicalInfo.VideoDefinition;
                    break;
                case LogoType.HDR:
                    folder = "HDR";
                    value = technicalInfo.HDR;
                    break;
                default:
                    // VideoResolutionHDR is drawn as its two logos.
                    return null;
            }

            var name = ToResourceName(value);
            return string.IsNullOrEmpty(name) ? null : LogosPath + folder + "/" + name;
        }

        /// <summary>
        /// The commercial name of an audio track from the format and format profile the media
        /// analysis reports: "DTS" + "X / MA / Core" gives "DTS:X", "DTS" + "MA / Core" gives
        /// "DTS-HD MA", "Atmos / TrueHD" gives "Dolby Atmos", "AC-3" gives "Dolby Digital". A codec
        /// it does not know is returned as it is.
        /// </summary>
        public static string GetBestAudioCodecMatch(string audioCodec, string audioFormatProfile)
        {
            if (string.IsNullOrWhiteSpace(audioCodec))
            {
                return audioCodec;
            }

            var codec = audioCodec.Trim().ToLowerInvariant();
            var profiles = (audioFormatProfile ?? string.Empty)
                .Split('/')
                .Select(k => k.Trim().ToLowerInvariant())
                .Where(k => k.Length > 0)
                .ToArray();
            var codecParts = codec.Split('/').Select(k => k.Trim()).ToArray();

            if (codecParts.Contains("atmos") || profiles.Contains("atmos") || codec.Contains("dolby atmos"))
            {
                return "Dolby Atmos";
            }
            if (codecParts.Contains("truehd") || codec == "mlp fba" || codec == "dolby truehd")
            {
                return "Dolby TrueHD";
            }
            if (codec == "e-ac-3" || codec == "eac3" || codec == "e-ac3" || codec == "dolby digital plus")
            {
                return "Dolby Digital Plus";
            }
            if (codec == "ac-3" || codec == "ac3" || codec == "dolby digital")
            {
                return "Dolby Digital";
            }
            if (codec == "dts")
            {
                if (profiles.Contains("x"))
                {
                    return "DTS:X";
                }
                if (profiles.Contains("ma"))
                {
                    return "DTS-HD MA";
                }
                if (profiles.Contains("hra"))
                {
                    return "DTS-HD HRA";
                }
                if (profiles.Contains("es"))
                {
                    return "DTS-ES";
                }
                if (profiles.Contains("express"))
                {
                    return "DTS Express";
                }
                return "DTS";
            }
            if (codec == "mpeg audio")
            {
                if (profiles.Contains("layer 3"))
                {
                    return "MP3";
                }
                if (profiles.Contains("layer 2"))
                {
                    return "MP2";
                }
            }
            if (codec == "pcm" || codec == "lpcm")
            {
                return "PCM";
            }

            return audioCodec.Trim();
        }

        /// <summary>
        /// The header of a 4K tile: "UHD-BluRay" for a Blu-ray (disc folder, image or stream
        /// file), else "4K". Null when the definition is known and is not UHD, as the header would
        /// be wrong.
        /// </summary>
        public static string GetHeaderRessourcePath(string container, string videoDefinition)
        {
            if (!string.IsNullOrWhiteSpace(videoDefinition))
            {
                var definition = videoDefinition.Trim().ToLowerInvariant();
                if (definition != "uhd" && definition != "2160p" && definition != "4k")
                {
                    return null;
                }
            }

            var kind = (container ?? string.Empty).Trim().ToLowerInvariant();
            bool isBluRay = kind == "blu-ray" || kind == "bluray" || kind == "bdmv" || kind == "bd" ||
                            kind == "iso" || kind == "m2ts";
            return HeadersPath + (isBluRay ? "UHD-BluRay" : "4K");
        }

        /// <summary>
        /// "Dolby Digital Plus" gives "dolby-digital-plus", "2.40:1" gives "2-40-1".
        /// </summary>
        private static string ToResourceName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var name = new StringBuilder();
            foreach (var c in value.Trim().ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(c))
                {
                    name.Append(c);
                }
                else if (name.Length > 0 && name[name.Length - 1] != '-')
                {
                    name.Append('-');
                }
            }
            return name.ToString().TrimEnd('-');
        }
    }
}
