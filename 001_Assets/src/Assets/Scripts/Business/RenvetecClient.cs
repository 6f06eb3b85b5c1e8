/*
 * Builds the server requests for menus, state, settings, media, folders and scans. Each request
 * first gets the account fields from Prepare, then goes to the shared Get with the local server
 * URL from Api. Api is worked out again on every call, so a change to the configuration affects
 * the next request. Reads such as menus, settings and media use Get's default caching. Calls that
 * change something, or that must be fresh, pass useCache: false.
 */
using System;
using System.Collections;
using Assets.Scripts.Controllers.Applications;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Client of the media server's API, at the address of the configuration (Ip and Port). With
    /// no address the callback receives null.
    /// </summary>
    class RenvetecClient : AbstractZappitiClient
    {
        /// <summary>
        /// Returns null when there is no configuration or no Ip; with no address, the callback
        /// receives null. Otherwise it fills ApiLocalFormat with the Ip and the Port. MenuBarClient
        /// uses this same address.
        /// </summary>
        internal static string Api
        {
            get
            {
                var configuration = RenvetecBusiness.Instance.Configuration;
                if (configuration == null || string.IsNullOrEmpty(configuration.Ip))
                    return null;

                return string.Format(ApiLocalFormat, configuration.Ip, configuration.Port);
            }
        }

        /// <summary>
        /// Fills the account, collection and API key that every server request carries.
        /// </summary>
        private static T Prepare<T>(T request) where T : ServerRequest
        {
            request.ApiKey = ApiKey;
            request.AuthKey = RenvetecBusiness.Instance.AuthKey;
            request.Collection = RenvetecBusiness.Instance.Collection;
            return request;
        }

        /// <summary>
        /// The parental control flag is part of the request, so the menu is asked for again each
        /// time the flag changes.
        /// </summary>
        public static IEnumerator GetMenu(Guid menuId, MenuType menuType, bool isParentalControlActive, Action<MenuResult> onResult)
        {
            return Get(Api, Prepare(new MenuRequest() { Id = menuId, Type = menuType, IsParentalControlActive = isParentalControlActive }), onResult);
        }

        /// <summary>
        /// Caching is off because the state must be fresh; since is passed through unchanged.
        /// </summary>
        public static IEnumerator GetState(long since, Action<StateResult> onResult)
        {
            return Get(Api, Prepare(new GetStateRequest() { Since = since }), onResult, useCache: false);
        }

        public static IEnumerator GetSettings(Action<SettingsResult> onResult)
        {
            return Get(Api, Prepare(new GetSettingsRequest()), onResult);
        }

        public static IEnumerator GetCollectionStats(Action<GetStatisticsCollectionResult> onResult)
        {
            return Get(Api, Prepare(new GetCollectionStatsRequest()), onResult);
        }

        public static IEnumerator ShareFolder(Folder folder, Action<ShareFolderResult> onResult)
        {
            return Get(Api, Prepare(new ShareFolderRequest() { Folder = folder }), onResult, useCache: false);
        }

        public static IEnumerator SetTechnicalInfo(Guid mediaId, TechnicalInfo technicalInfo, Action<SetTechnicalInfoResult> onResult)
        {
            return Get(Api, Prepare(new SetTechnicalInfoRequest() { MediaId = mediaId, TechnicalInfo = technicalInfo }), onResult, useCache: false);
        }

        public static IEnumerator ForceTechnicalInfo(Guid mediaId, TechnicalInfo technicalInfo, Action<ForceTechnicalInfoResult> onResult)
        {
            return Get(Api, Prepare(new ForceTechnicalInfoRequest() { MediaId = mediaId, TechnicalInfo = technicalInfo }), onResult, useCache: false);
        }

        public static IEnumerator GetTrueMediaInfo(Guid mediaId, Action<GetTrueMediaInfoResult> onResult)
        {
            return Get(Api, Prepare(new GetTrueMediaInfoRequest() { MediaId = mediaId }), onResult);
        }

        public static IEnumerator GetAnimatedBackgroundInfo(Guid buttonId, Action<GetAnimatedBackgroundInfoResult> onResult)
        {
            // displayError is false, so a failure here shows no error to the user; the callback
            // still receives the result.
            return Get(Api, Prepare(new GetAnimatedBackgroundInfoRequest() { ButtonId = buttonId }), onResult, useCache: false, displayError: false);
        }

        /// <summary>
        /// The video comes back in base64; it is not kept in the request cache.
        /// </summary>
        public static IEnumerator GetAnimatedBackground(string animatedBackgroundId, Guid buttonId, Action<GetAnimatedBackgroundResult> onResult)
        {
            // The 60 and the two false values go to Get by position, in the same slots that
            // RenvetecCloudClient.IsAlive fills.
            return Get(Api, Prepare(new GetAnimatedBackgroundRequest() { AnimatedBackgroundId = animatedBackgroundId, ButtonId = buttonId }), onResult, 60, false, false);
        }

        /// <summary>
        /// The share credentials are sent as given; the password arrives here already encrypted.
        /// </summary>
        public static IEnumerator GetFolderRequest(string path, string user, string device, string workgroup, string cryptedPassword, Action<FoldersResult> onResult)
        {
            return Get(Api, Prepare(new GetFolderRequest() { Path = path, User = user, Device = device, Workgroup = workgroup, CryptedPassword = cryptedPassword }), onResult, useCache: false);
        }

        public static IEnumerator GetFilesRequest(string path, string[] extensions, Action<FilesResult> onResult)
        {
            return Get(Api, Prepare(new GetFilesRequest() { Path = path, Extensions = extensions }), onResult, useCache: false);
        }

        public static IEnumerator GetSharedFolders(string host, string user, string cryptedPassword, string workgroup, Action<SharedFoldersResult> onResult)
        {
            return Get(Api, Prepare(new GetSharedFoldersRequest() { Host = host, User = user, CryptedPassword = cryptedPassword, Workgroup = workgroup }), onResult, useCache: false);
        }

        public static IEnumerator TestCredentialRequest(FolderInfo folder, string user, string cryptedPassword, Action<TestCredentialResult> onResult)
        {
            return Get(Api, Prepare(new TestCredentialRequest() { Folder = folder, User = user, CryptedPassword = cryptedPassword }), onResult, useCache: false);
        }

        /// <summary>
        /// GetMedia and GetTrueMediaInfo use Get's default caching, so a repeated call for the same
        /// media may be served from the cache.
        /// </summary>
        public static IEnumerator GetMedia(Guid mediaId, Action<GetMediaResult> onResult)
        {
            return Get(Api, Prepare(new GetMediaRequest() { Id = mediaId }), onResult);
        }

        public static IEnumerator SetSeenState(Guid mediaId, SeenState seenState, Action<SetSeenStateResult> onResult)
        {
            return Get(Api, Prepare(new SetSeenStateRequest() { Id = mediaId, SeenState = seenState }), onResult, useCache: false);
        }

        /// <summary>
        /// Search results come back as a menu, so they can be shown like any other menu; they are
        /// never cached.
        /// </summary>
        public static IEnumerator Search(string text, Action<MenuResult> onResult)
        {
            return Get(Api, Prepare(new SearchRequest() { Text = text }), onResult, useCache: false);
        }

        /// <summary>
        /// Starting a scan changes the library on the server, so the call is never cached.
        /// </summary>
        public static IEnumerator StartScan(bool newFilesOnly, bool forceRescrap, Action<StartScanResult> onResult)
        {
            return Get(Api, Prepare(new StartScanRequest() { NewFilesOnly = newFilesOnly, ForceRescrap = forceRescrap }), onResult, useCache: false);
        }
    }
}
