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
        private static IEnumerator Send<T>(T request, Guid id, Action<ErrorCodeResult> onResult) where T : MenuBarActionRequest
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

        public static IEnumerator EditMedia(Guid id, EditMediaRequest request, Action<ErrorCodeResult> onResult)
        {
            return Send(request, id, onResult);
        }

        public static IEnumerator SelectShowcasedModule(Guid id, Action<ErrorCodeResult> onResult)
        {
            return Send(new SelectShowcasedModuleRequest(), id, onResult);
        }
    }
}
