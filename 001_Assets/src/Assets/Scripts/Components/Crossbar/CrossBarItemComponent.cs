/*
 * Base class for menu bar items, holding the selection marker and the show or hide state.
 * SetActive either toggles the object at once or keeps it active while a coroutine fades its
 * CanvasGroup over MoveDuration. _active records the last requested state, so a fade that ends
 * checks it before hiding the object.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components.Crossbar
{
    /// <summary>
    /// What the menu bar's items and panels share: their selection mark, and showing or hiding
    /// them with a fade.
    /// </summary>
    public abstract class CrossBarItemComponent : MonoBehaviour
    {
        /// <summary>
        /// Seconds for both the fade here and the glide in derived panels.
        /// </summary>
        protected const float MoveDuration = 0.15f;

        [SerializeField] private GameObject _selection;

        /// <summary>
        /// The last state asked for through SetActive; the fade reads it when it ends.
        /// </summary>
        private bool _active;

        public void SetSelected(bool selected)
        {
            if (_selection != null)
                _selection.SetActive(selected);
        }

        /// <summary>
        /// Shows or hides the item; not immediate fades it.
        /// </summary>
        public void SetActive(bool active, bool immediate)
        {
            _active = active;
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            // Without a CanvasGroup there is nothing to fade, so the change is always immediate.
            if (canvasGroup == null || immediate)
            {
                if (canvasGroup != null)
                    canvasGroup.alpha = active ? 1f : 0f;
                gameObject.SetActive(active);
                return;
            }

            // The object must be active for its coroutine to run, even when fading out.
            gameObject.SetActive(true);
            StartCoroutine(Fade(canvasGroup, active));
        }

        public bool IsActive()
        {
            return _active;
        }

        private IEnumerator Fade(CanvasGroup canvasGroup, bool active)
        {
            float from = canvasGroup.alpha;
            float to = active ? 1f : 0f;
            float time = 0f;
            while (time < MoveDuration)
            {
                time += Time.deltaTime;
                // Interpolates from the alpha at the moment the fade starts, so a fade that
                // interrupts another continues from its current opacity.
                canvasGroup.alpha = Mathf.Lerp(from, to, time / MoveDuration);
                yield return null;
            }

            canvasGroup.alpha = to;
            // If SetActive(true) came in during a fade-out, _active is true and the object stays
            // visible.
            if (!active && !_active)
                gameObject.SetActive(false);
        }
    }
}
