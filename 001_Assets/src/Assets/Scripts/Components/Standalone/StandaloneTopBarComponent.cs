/*
 * Reads the search field and starts a coroutine that waits for RenvetecClient.Search, then either
 * shows a localized error or passes the returned menu to RenvetecController. The static Instance
 * points at the live bar between Awake and OnDestroy.
 */
using System.Collections;
using Assets.Scripts.Components.Search;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using Assets.Scripts.Business;
using Renvetec.Api.Common.Results;
using UnityEngine;

namespace Assets.Scripts.Components.Standalone
{
    /// <summary>
    /// The top bar of the media center, with its search field: a search shows its results as a
    /// menu.
    /// </summary>
    public class StandaloneTopBarComponent : MonoBehaviour
    {
        public SearchComponent Search;

        public static StandaloneTopBarComponent Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            // The identity check keeps a newer bar's Instance from being cleared when an older bar
            // is destroyed.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Searches the collection for the text of the search field.
        /// </summary>
        public void OnSearch()
        {
            var text = Search.value;
            // Blank or whitespace-only text, such as "  ", sends no request.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            StartCoroutine(SearchCoroutine(text.Trim()));
        }

        private IEnumerator SearchCoroutine(string text)
        {
            MenuResult searchResult = null;
            // The callback fills searchResult, and yielding on the nested coroutine waits until
            // Search has finished.
            yield return StartCoroutine(RenvetecClient.Search(text, result => searchResult = result));

            if (searchResult == null || searchResult.Menu == null)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("Search.Failed"), NotificationType.Error);
                yield break;
            }

            var controller = RenvetecController.Instance;
            // With no controller, the results are dropped and no error is shown.
            if (controller != null)
            {
                controller.ShowMenu(searchResult.Menu);
            }
        }
    }
}
