/*
 * Show translates the text and always logs it. When the root controller and its notifier container
 * exist, it adds a coloured Text object to the container and starts HideAfterDelay, which removes
 * the object after DisplayDuration.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Shows a short-lived message in the root notifier container. The text may be a
    /// "Section.Key" translation key or an already translated text.
    /// </summary>
    public static class NotifierHelper
    {
        /// <summary>
        /// Seconds each notification stays on screen.
        /// </summary>
        private const float DisplayDuration = 5f;

        public static void Show(string text, NotificationType type)
        {
            var message = LocalizationComponent.TranslateText(text);
            UnityEngine.Debug.Log("[" + type + "] " + message);

            var root = RootController.Instance;
            if (root == null || root.NotifierContainer == null)
            {
                return;
            }

            var notification = new GameObject("Notification" + type);
            notification.transform.SetParent(root.NotifierContainer.transform, false);
            var label = notification.AddComponent<Text>();
            label.text = message;
            label.color = GetColor(type);

            // Runs on the root controller, so the removal does not depend on the caller staying
            // alive.
            root.StartCoroutine(HideAfterDelay(notification));
        }

        private static Color GetColor(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.Error:
                    // Errors are drawn red, warnings amber, and every other type white.
                    return new Color(1f, 0.3f, 0.3f, 1f);
                case NotificationType.Warning:
                    return new Color(1f, 0.8f, 0.2f, 1f);
                default:
                    return Color.white;
            }
        }

        private static System.Collections.IEnumerator HideAfterDelay(GameObject notification)
        {
            yield return new WaitForSeconds(DisplayDuration);
            // The notification may already be gone together with its container; a destroyed Unity
            // object compares equal to null here.
            if (notification != null)
            {
                Object.Destroy(notification);
            }
        }
    }
}
