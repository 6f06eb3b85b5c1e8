using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Scrolls a text too long for its view slowly to the end, waits, goes back to the top and
    /// starts again, for as long as the coroutine runs.
    /// </summary>
    public class RepeatScrollComponent : MonoBehaviour
    {
        /// <summary>
        /// Pixels per second.
        /// </summary>
        public float Speed = 20f;

        /// <summary>
        /// Seconds waited at the top and at the end.
        /// </summary>
        public float Pause = 3f;

        public IEnumerator DoScroll()
        {
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            if (scrollRect == null)
                yield break;

            while (true)
            {
                scrollRect.verticalNormalizedPosition = 1f;
                yield return new WaitForSeconds(Pause);

                float overflow = Overflow(scrollRect);
                if (overflow <= 0f)
                    continue;

                float position = 1f;
                while (position > 0f)
                {
                    position -= Speed * Time.deltaTime / overflow;
                    scrollRect.verticalNormalizedPosition = Mathf.Clamp01(position);
                    yield return null;
                }

                yield return new WaitForSeconds(Pause);
            }
        }

        /// <summary>
        /// How much taller the content is than the view; 0 when it fits.
        /// </summary>
        private float Overflow(ScrollRect scrollRect)
        {
            RectTransform view = scrollRect.GetComponent<RectTransform>();
            if (scrollRect.content == null || view == null)
                return 0f;

            return scrollRect.content.rect.height - view.rect.height;
        }
    }
}
