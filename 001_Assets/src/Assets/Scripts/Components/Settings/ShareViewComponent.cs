using System;
using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;

namespace Assets.Scripts.Components.Settings
{
    /// <summary>
    /// The settings page that shares the collection with another person: the share request goes
    /// to the cloud, then a mail to that address, written in the player's mail application, names
    /// the server and the collection.
    /// </summary>
    public class ShareViewComponent : MonoBehaviour
    {
        /// <summary>
        /// Prepares the mail for that address; the work runs on the root controller, so it
        /// outlives the popup that asked for it.
        /// </summary>
        public Coroutine MakeShareRequestCoroutine(string email)
        {
            return RootController.Instance.StartCoroutine(MakeShareRequest(email));
        }

        private static IEnumerator MakeShareRequest(string email)
        {
            yield return null;

            email = email == null ? string.Empty : email.Trim();
            if (email.Length < 3 || !email.Contains("@") || email.Contains(" "))
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("Share.InvalidMail"), NotificationType.Error);
                yield break;
            }

            ErrorCodeResult result = null;
            yield return RootController.Instance.StartCoroutine(RenvetecCloudClient.Share(RenvetecBusiness.Instance.AuthKey, RenvetecBusiness.Instance.Collection, email, k => result = k));
            if (result == null || result.ErrorCode != ErrorCode.None)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("Share.Failed"), NotificationType.Error);
                yield break;
            }

            var configuration = RenvetecBusiness.Instance.Configuration;
            var body = string.Format(LocalizationComponent.TranslateText("Share.Body"), configuration.ServerName, configuration.LastCollectionUsedAlias);
            var url = string.Format("mailto:{0}?subject={1}&body={2}",
                Uri.EscapeDataString(email),
                Uri.EscapeDataString(LocalizationComponent.TranslateText("Share.Subject")),
                Uri.EscapeDataString(body));

            new AndroidBridge().GotoUrlWithDefaultAndroidApp(url);
        }
    }
}
