using Renvetec.Api.Common;

namespace Assets.Scripts.Helpers.TechnicalInformation
{
    /// <summary>
    /// Decides which technical information a media shows: what the server read from the file
    /// itself (TrueTechnicalInfo) wins over the stored values.
    /// </summary>
    public class TechnicalInfoHelper
    {
        /// <summary>
        /// Copies every value the file scan found over the media's technical information.
        /// </summary>
        public void ComputeTechnicalInformation(Media media)
        {
            if (media == null || media.TrueTechnicalInfo == null)
            {
                return;
            }

            var scanned = media.TrueTechnicalInfo;
            var info = media.TechnicalInfo ?? new TechnicalInfo();

            info.Container = Pick(scanned.Container, info.Container);
            info.VideoAspectRatio = Pick(scanned.VideoAspectRatio, info.VideoAspectRatio);
            info.VideoDefinition = Pick(scanned.VideoDefinition, info.VideoDefinition);
            info.VideoCodec = Pick(scanned.VideoCodec, info.VideoCodec);
            info.VideoFramerate = Pick(scanned.VideoFramerate, info.VideoFramerate);
            info.VideoColorDepth = scanned.VideoColorDepth ?? info.VideoColorDepth;
            info.HDR = Pick(scanned.HDR, info.HDR);
            info.Width = Pick(scanned.Width, info.Width);
            info.Height = Pick(scanned.Height, info.Height);
            info.AudioChannels = Pick(scanned.AudioChannels, info.AudioChannels);
            info.AudioCodec = Pick(scanned.AudioCodec, info.AudioCodec);
            info.AudioFormatProfile = Pick(scanned.AudioFormatProfile, info.AudioFormatProfile);
            info.AudioLanguages = Pick(scanned.AudioLanguages, info.AudioLanguages);
            info.Subtitles = Pick(scanned.Subtitles, info.Subtitles);
            if (scanned.Runtime > 0)
            {
                info.Runtime = scanned.Runtime;
            }

            media.TechnicalInfo = info;
        }

        /// <summary>
        /// A scan is needed while the file itself has never been read, for a media that has a
        /// file path (web streams are not scanned).
        /// </summary>
        public bool IsMediaInfoScanNeeded(Media media)
        {
            if (media == null || string.IsNullOrEmpty(media.Path))
            {
                return false;
            }
            if (media.Path.StartsWith("http://") || media.Path.StartsWith("https://"))
            {
                return false;
            }
            var scanned = media.TrueTechnicalInfo;
            return scanned == null || (string.IsNullOrEmpty(scanned.VideoCodec) && string.IsNullOrEmpty(scanned.AudioCodec));
        }

        private static string Pick(string scanned, string stored)
        {
            return string.IsNullOrEmpty(scanned) ? stored : scanned;
        }
    }
}
