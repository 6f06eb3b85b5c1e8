/*
 * Sends the menu bar actions to the media server. Each public method builds its own request and
 * then passes it to Send. Send stamps the API key, the account key, the collection and the item id
 * on the request, then hands it to Get. Get is called with caching off and the loading bar shown.
 * The keys and the collection are read from RenvetecBusiness when the enumerator is built, not
 * when it runs.
 */
using System;
using System.Collections;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Business.MenuBarOptions
{
    /// <summary>
    /// Client of the media server for the menu bar actions, at RenvetecClient's address. With no
    /// address the callback receives null. Answers are never cached.
    /// </summary>
    class MenuBarClient : AbstractZappitiClient
    {
        /// <summary>
        /// Fixes the result type to ErrorCodeResult, so most actions name only their request type.
        /// </summary>
        private static IEnumerator Send<T>(T request, Guid id, Action<ErrorCodeResult> onResult) where T : MenuBarActionRequest
        {
            return Send<T, ErrorCodeResult>(request, id, onResult);
        }

        /// <summary>
        /// Overwrites ApiKey, AuthKey, Collection and Id on every request. Any value a caller
        /// already put in these fields is lost, and id always wins. The URL comes from
        /// RenvetecClient.Api, which is read once for each call.
        /// </summary>
        private static IEnumerator Send<T, TResult>(T request, Guid id, Action<TResult> onResult) where T : MenuBarActionRequest where TResult : class
        {
            request.ApiKey = ApiKey;
            request.AuthKey = RenvetecBusiness.Instance.AuthKey;
            request.Collection = RenvetecBusiness.Instance.Collection;
            request.Id = id;
            return Get(RenvetecClient.Api, request, onResult, useCache: false, showLoadingBar: true);
        }

        public static IEnumerator DeleteMedia(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new DeleteMediaRequest(), id, onResult);
        }

        public static IEnumerator DeleteGroup(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new DeleteGroupRequest(), id, onResult);
        }

        public static IEnumerator DeleteFromGroup(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new DeleteFromGroupRequest(), id, onResult);
        }

        /// <summary>
        /// The group name is sent as given. The bar trims it and refuses empty text before it calls
        /// this method.
        /// </summary>
        public static IEnumerator GroupItem(Guid id, string groupName, Action<ErrorCodeResult> onResult)
        {
            return Send(new GroupItemRequest() { GroupName = groupName }, id, onResult);
        }

        public static IEnumerator RenameGroup(Guid id, string name, Action<ErrorCodeResult> onResult)
        {
            return Send(new RenameGroupRequest() { Name = name }, id, onResult);
        }

        public static IEnumerator SetThisAsGroupPicture(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new SetThisAsGroupPictureRequest(), id, onResult);
        }

        public static IEnumerator SetPictureFromSaga(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new SetPictureFromSagaRequest(), id, onResult);
        }

        public static IEnumerator DeletePersonalSoundtrack(Guid id, string personalSoundtrackId, Action<ErrorCodeResult> onResult)
        {
            return Send(new DeletePersonalSoundtrackRequest() { PersonalSoundtrackId = personalSoundtrackId }, id, onResult);
        }

        public static IEnumerator DisableModule(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new DisableModuleRequest(), id, onResult);
        }

        public static IEnumerator DeleteFromNextModule(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new DeleteFromNextModuleRequest(), id, onResult);
        }

        /// <summary>
        /// The caller builds the request, but Send still replaces its keys and its Id with the id
        /// argument.
        /// </summary>
        public static IEnumerator EditMedia(Guid id, EditMediaRequest request, Action<ErrorCodeResult> onResult)
        {
            return Send(request, id, onResult);
        }

        public static IEnumerator SelectShowcasedModule(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new SelectShowcasedModuleRequest(), id, onResult);
        }

        public static IEnumerator Rescrap(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new RescrapRequest(), id, onResult);
        }

        /// <summary>
        /// This is the one action with its own result type, so it names both type arguments.
        /// </summary>
        public static IEnumerator GetPictures(Guid id, Action<GetPicturesResult> onResult)
        {
            return Send<GetPicturesRequest, GetPicturesResult>(new GetPicturesRequest(), id, onResult);
        }

        public static IEnumerator SetPicture(Guid id, string picture, Action<ErrorCodeResult> onResult)
        {
            return Send(new SetPictureRequest() { Picture = picture }, id, onResult);
        }

        public static IEnumerator DownloadSubtitles(Guid id, string hash, Action<ErrorCodeResult> onResult)
        {
            return Send(new DownloadSubtitlesRequest() { Hash = hash }, id, onResult);
        }

        /// <summary>
        /// The array is sent as built. The bar splits the typed text on commas and drops the empty
        /// names.
        /// </summary>
        public static IEnumerator EditCategoryLinks(Guid id, string[] categories, Action<ErrorCodeResult> onResult)
        {
            return Send(new EditCategoryLinksRequest() { Categories = categories }, id, onResult);
        }

        public static IEnumerator EditCategory(Guid id, string name, Action<ErrorCodeResult> onResult)
        {
            return Send(new EditCategoryRequest() { Name = name }, id, onResult);
        }
    }
}
