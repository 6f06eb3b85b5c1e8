namespace Renvetec.Api.Common.Results
{
    public class ShareFolderResult
    {
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// UNC path of the share, e.g. \\server\share.
        /// </summary>
        public string UncPath { get; set; }

        public string Host { get; set; }
    }
}
