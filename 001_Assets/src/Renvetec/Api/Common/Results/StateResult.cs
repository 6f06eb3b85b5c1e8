namespace Renvetec.Api.Common.Results
{
    public class StateResult
    {
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Ticks of the moment this state describes.
        /// </summary>
        public long Date { get; set; }

        /// <summary>
        /// Number of tasks the server is running.
        /// </summary>
        public int TaskCount { get; set; }
    }
}
