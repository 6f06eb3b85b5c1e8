namespace Renvetec.Api.Common.Results
{
    public class GetAnimatedBackgroundResult
    {
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// The video file, base64 encoded.
        /// </summary>
        public string BytesInBase64 { get; set; }
    }
}
