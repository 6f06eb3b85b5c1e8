/*
 * Technical description of a media item, sent and returned by the technical-info requests. Nearly
 * every value is text, even Width and Height.
 */
namespace Renvetec.Api.Common
{
    public class TechnicalInfo
    {
        public TechnicalInfoTypeEnum TechnicalInfoType { get; set; }

        public string Container { get; set; }

        public string VideoAspectRatio { get; set; }

        public string VideoDefinition { get; set; }

        public string VideoCodec { get; set; }

        public string VideoFramerate { get; set; }

        /// <summary>
        /// Colour depth is the only nullable number here, so "absent" differs from 0.
        /// </summary>
        public int? VideoColorDepth { get; set; }

        public string HDR { get; set; }

        public string Width { get; set; }

        public string Height { get; set; }

        public string AudioChannels { get; set; }

        public string AudioCodec { get; set; }

        public string AudioFormatProfile { get; set; }

        public string AudioLanguages { get; set; }

        public string Subtitles { get; set; }

        /// <summary>
        /// Not nullable, so a missing runtime reads as 0.
        /// </summary>
        public int Runtime { get; set; }
    }
}
