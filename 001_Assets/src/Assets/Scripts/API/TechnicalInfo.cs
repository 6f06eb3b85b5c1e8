/*
 * Technical details of a media file, copied field by field from the Renvetec technical info by
 * ApiHelper. Every value is kept as text except Runtime, which is an int.
 */
namespace Assets.Scripts.API
{
    public class TechnicalInfo
    {
        public string Container { get; set; }
        public string VideoAspectRatio { get; set; }
        public string VideoDefinition { get; set; }
        public string VideoCodec { get; set; }
        public string VideoFramerate { get; set; }
        public string AudioChannels { get; set; }
        public string AudioCodec { get; set; }
        public string AudioLanguages { get; set; }
        public string Subtitles { get; set; }
        public int Runtime { get; set; }
        public string AudioFormatProfile { get; set; }
    }
}
