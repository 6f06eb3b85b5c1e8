using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Business.MenuBarOptions;
using Assets.Scripts.Models.MenuBar;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;
using UnityEngine.UI;
using Button = Renvetec.Api.Common.Button;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The subtitles of the selected media (MenuBar.DownloadSubtitleSelected puts the item in this
    /// view's MenuBarContextHolder): the hash of the media file, computed on the player, goes to
    /// the media server, which downloads the subtitles for it. The view shows how it went.
    /// </summary>
    public class DownloadSubtitlesComponent : MonoBehaviour
    {
        [SerializeField] private Text _statusText;

        private IEnumerator Start()
        {
            MenuBarContextHolder holder = GetComponent<MenuBarContextHolder>();
            Button button = holder != null ? holder.Source as Button : null;
            if (button == null)
                yield break;

            _statusText.text = LocalizationComponent.TranslateText("Subtitles.Searching");

            Media media = null;
            yield return StartCoroutine(RenvetecClient.GetMedia(button.Id, result =>
            {
                media = result != null && result.ErrorCode == ErrorCode.None ? result.Media : null;
            }));

            string hash = null;
            if (media != null && !string.IsNullOrEmpty(media.Path))
                yield return StartCoroutine(RenvetecBusiness.Instance.GetHash(media.Path, result => { hash = result; }));

            ErrorCodeResult downloaded = null;
            if (!string.IsNullOrEmpty(hash))
                yield return StartCoroutine(MenuBarClient.DownloadSubtitles(button.Id, hash, result => { downloaded = result; }));

            _statusText.text = LocalizationComponent.TranslateText(downloaded != null && downloaded.ErrorCode == ErrorCode.None ? "Subtitles.Downloaded" : "Messages.ActionFailed");
        }
    }
}
