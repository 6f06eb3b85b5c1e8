/*
 * Shows a full-screen picture behind other screens and scales it up and down in a slow, endless
 * cycle. Start loads the sprite from Resources and makes the group fully opaque, and Update
 * advances the zoom every frame. Kill is one-way: it adds an Anim that fades the canvas group out,
 * then marks the component Killed and destroys its object.
 */
using Assets.Scripts.Components.ScreenSaver;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Background
{
    /// <summary>
    /// The background shown behind the login and loading screens: a picture that slowly zooms in
    /// and out. Killing it fades it out, then destroys it.
    /// </summary>
    public class AnimatedBackgroundComponent : MonoBehaviour, IScreenSaverComponent
    {
        private const string PictureResource = "AnimatedBackgrounds/Login";
        private const float ZoomPeriod = 20f;
        private const float FadeDuration = 0.5f;

        public Image Picture;
        public CanvasGroup CanvasGroup;

        /// <summary>
        /// Seconds since the component started updating; it drives the phase of the zoom cycle.
        /// </summary>
        private float _time;

        public ScreenSaverState State { get; private set; }

        private void Start()
        {
            Picture.sprite = Resources.Load<Sprite>(PictureResource);
            CanvasGroup.alpha = 1f;
        }

        private void Update()
        {
            _time += Time.deltaTime;
            // Cosine easing between 1 and 1.05 over ZoomPeriod: at _time 0 the zoom is 1, at 10 it
            // is 1.05, at 20 it is back to 1.
            var zoom = 1f + 0.05f * (0.5f - 0.5f * (float)System.Math.Cos(2.0 * System.Math.PI * _time / ZoomPeriod));
            Picture.transform.localScale = new Vector3(zoom, zoom, 1f);
        }

        public void Kill()
        {
            // Only a component in the Normal state starts the fade, so repeated calls while fading
            // or after being killed do nothing.
            if (State != ScreenSaverState.Normal)
            {
                return;
            }

            State = ScreenSaverState.Killing;

            var anim = gameObject.AddComponent<Anim>();
            anim.Duration = FadeDuration;
            // As progress runs from 0 to 1, alpha falls from 1 to 0.
            anim.OnProgress = progress => CanvasGroup.alpha = 1f - progress;
            anim.OnFinish = () =>
            {
                State = ScreenSaverState.Killed;
                Destroy(gameObject);
            };
        }
    }
}
