using System;
using System.Collections;
using Assets.Scripts.Business;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// The media server calls of the media center that are not menu reads: media details, seen
    /// state and scans. Same address and request fields as RenvetecClient.
    /// </summary>
    internal class MediaCenterClient : AbstractZappitiClient
    {
        private static string Api
        {
            get
            {
                var configuration = RenvetecBusiness.Instance.Configuration;
                if (configuration == null || string.IsNullOrEmpty(configuration.Ip))
                    return null;

                return string.Format(ApiLocalFormat, configuration.Ip, configuration.Port);
            }
        }

        private static T Prepare<T>(T request) where T : ServerRequest
        {
            request.ApiKey = ApiKey;
            request.AuthKey = RenvetecBusiness.Instance.AuthKey;
            request.Collection = RenvetecBusiness.Instance.Collection;
            return request;
        }

        public static IEnumerator GetMedia(Guid mediaId, Action<GetMediaResult> onResult)
        {
            return Get(Api, Prepare(new GetMediaRequest() { Id = mediaId }), onResult);
        }

        public static IEnumerator SetSeenState(Guid mediaId, SeenState seenState, Action<SetSeenStateResult> onResult)
        {
            return Get(Api, Prepare(new SetSeenStateRequest() { Id = mediaId, SeenState = seenState }), onResult, useCache: false);
        }

        public static IEnumerator Search(string text, Action<MenuResult> onResult)
        {
            return Get(Api, Prepare(new SearchRequest() { Text = text }), onResult, useCache: false);
        }

        public static IEnumerator StartScan(bool newFilesOnly, bool forceRescrap, Action<StartScanResult> onResult)
        {
            return Get(Api, Prepare(new StartScanRequest() { NewFilesOnly = newFilesOnly, ForceRescrap = forceRescrap }), onResult, useCache: false);
        }
    }
}
