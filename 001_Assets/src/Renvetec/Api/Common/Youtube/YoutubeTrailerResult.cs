namespace Renvetec.Api.Common.Youtube
{
    public class YoutubeTrailerResult
    {
        /// <summary>
        /// The YouTube video id.
        /// </summary>
        public string Key { get; set; }
    }
}
