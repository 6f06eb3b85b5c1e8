/*
 * Fills the collection statistics panel of the settings menu once, when the component starts.
 * Start waits for the statistics request and keeps the result given to its callback. If no result
 * came back, or the result carries an error, it shows a failure notification and leaves the panel
 * unchanged. Otherwise it fills the account, server and collection names from the stored
 * configuration through localized format strings, and writes each count as plain text.
 */
using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Components
{
    /// <summary>
    ///  Script du composant CollectionStats (Dans Setting Menu).
    /// </summary>
    public class CollectionStatsComponent : MonoBehaviour
    {
        /// <summary>
        /// Texte AccountName.
        /// </summary>
        public Text AccountNameText;
        /// <summary>
        /// Texte MovieCount.
        /// </summary>
        public Text MoviesCount;

        /// <summary>
        /// Texte TvShowCount.
        /// </summary>
        public Text TvShowsCount;

        /// <summary>
        /// Texte SeasonsCount.
        /// </summary>
        public Text SeasonsCount;

        /// <summary>
        /// Texte EpisodesCount.
        /// </summary>
        public Text EpisodesCount;

        /// <summary>
        /// Texte SagasCount.
        /// </summary>
        public Text SagasCount;

        /// <summary>
        /// Texte MoviesInCategories4kCount.
        /// </summary>
        public Text MoviesInCategories4kCount;

        /// <summary>
        /// Texte MoviesInCategories3dCount.
        /// </summary>
        public Text MoviesInCategories3dCount;

        /// <summary>
        /// Texte ServerName.
        /// </summary>
        public Text ServerNameText;

        /// <summary>
        /// Texte CollectionName.
        /// </summary>
        public Text CollectionNameText;

        /// <summary>
        /// Bouton Mobile (VISIBLE).
        /// </summary>
        public GameObject MobileButton;

        /// <summary>
        /// Bouton PC (INVISIBLE).
        /// </summary>
        public GameObject PcButton;

        /// <summary>
        /// Unity runs this coroutine once per component, so the figures are not refreshed while the
        /// panel stays alive.
        /// </summary>
        private IEnumerator Start()
        {
            GetStatisticsCollectionResult onResult = null;
            yield return StartCoroutine(RenvetecClient.GetCollectionStats((result) =>
            {
                onResult = result;
            }));

            // onResult is null when the callback was never called; both cases stop before any text
            // is written.
            if (onResult == null || onResult.ErrorCode != ErrorCode.NoError)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("CollectionStats.Failed"), NotificationType.Error);
                yield break;
            }

            // The names come from the local configuration, not from the statistics result, and are
            // written only after the request succeeded.
            SetAccountName(RenvetecBusiness.Instance.Configuration.Email);
            SetServerName(RenvetecBusiness.Instance.Configuration.ServerName);
            SetCollectionName(RenvetecBusiness.Instance.Configuration.LastCollectionUsedAlias);

            // Each count is written with ToString and no localization of the number format.
            MoviesCount.text = onResult.MovieCount.ToString();
            TvShowsCount.text = onResult.TvShowsCount.ToString();
            SeasonsCount.text = onResult.SeasonsCount.ToString();
            EpisodesCount.text = onResult.EpisodesCount.ToString();
            SagasCount.text = onResult.SagasCount.ToString();
            MoviesInCategories4kCount.text = onResult.MoviesInCategories4kCount.ToString();
            MoviesInCategories3dCount.text = onResult.MoviesInCategories3dCount.ToString();
        }

        private void SetAccountName(string value)
        {
            // The translated text must use {0} as its only placeholder; an index above 0 makes
            // string.Format throw a FormatException.
            AccountNameText.text = string.Format(LocalizationComponent.TranslateText("CollectionStats.AccountName"), value);
        }

        private void SetServerName(string value)
        {
            ServerNameText.text = string.Format(LocalizationComponent.TranslateText("CollectionStats.ServerName"), value);
        }

        private void SetCollectionName(string value)
        {
            CollectionNameText.text = string.Format(LocalizationComponent.TranslateText("CollectionStats.CollectionName"), value);
        }
    }
}
