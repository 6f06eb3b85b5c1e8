using System;
using Renvetec.Api.Common;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// Asks the media server for the details of one media ("GetMedia").
    /// </summary>
    public class GetMediaRequest : ServerRequest
    {
        public Guid Id { get; set; }
    }

    public class GetMediaResult
    {
        public ErrorCode ErrorCode { get; set; }

        public Media Media { get; set; }
    }

    /// <summary>
    /// Marks a media seen or not seen on the media server ("SetSeenState").
    /// </summary>
    public class SetSeenStateRequest : ServerRequest
    {
        public Guid Id { get; set; }

        public SeenState SeenState { get; set; }
    }

    public class SetSeenStateResult
    {
        public ErrorCode ErrorCode { get; set; }
    }

    /// <summary>
    /// Asks the media server to scan the collection's folders ("StartScan").
    /// </summary>
    public class StartScanRequest : ServerRequest
    {
        public bool NewFilesOnly { get; set; }

        public bool ForceRescrap { get; set; }
    }

    public class StartScanResult
    {
        public ErrorCode ErrorCode { get; set; }
    }

    /// <summary>
    /// Searches the collection ("Search"); the answer is a menu of code search whose buttons
    /// lead to the titles, shows, episodes, actors and directors found.
    /// </summary>
    public class SearchRequest : ServerRequest
    {
        public string Text { get; set; }
    }
}
