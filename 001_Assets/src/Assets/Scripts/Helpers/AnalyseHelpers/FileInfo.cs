namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    /// <summary>
    /// Technical streams of one media file, as read by a media-info helper.
    /// </summary>
    public class FileInfo
    {
        /// <summary>
        /// Upper-case extension with its dot, e.g. ".MKV".
        /// </summary>
        public string MediaType { get; set; }

        public StreamDetails StreamDetails { get; set; }
    }
}
