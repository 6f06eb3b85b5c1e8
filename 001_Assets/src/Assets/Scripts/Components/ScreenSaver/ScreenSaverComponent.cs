/*
 * Runs a screen saver that moves a logo in a random direction at Speed units per second and
 * bounces it off the edges of the parent rect. Kill fades the logo out over 0.1 s, then marks the
 * state Killed and destroys the object. The WaitKillOver extension lets a coroutine wait, frame by
 * frame, until a screen saver is no longer in the Killing state.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Components.ScreenSaver
{
    public static class AbstractScreenSaverComponentExtension
    {
        /// <summary>
        /// Yields one frame at a time while State is Killing. It finishes at once if State is
        /// anything else, including never killed.
        /// </summary>
        public static System.Collections.IEnumerator WaitKillOver(this IScreenSaverComponent screenSaverComponent)
        {
            while (screenSaverComponent.State == ScreenSaverState.Killing)
            {
                yield return null;
            }
        }
    }
    public class ScreenSaverComponent : MonoBehaviour, IScreenSaverComponent
    {
        public CanvasGroup LogoCanvas;

        public RectTransform LogoRectTransform;

        public ScreenSaverState State { get; private set; }

        private RectTransform _parentRectTransform;

        /// <summary>
        /// This is the full logo size. Start halves it, so from then on it holds half-extents
        /// measured from the logo's centre.
        /// </summary>
        private Vector2 _logoSize = new Vector2(256, 128);

        private Vector3 _direction;

        private const float Speed = 10f;

        public void Start()
        {
            _direction = new Vector3();
            _direction.x = UnityEngine.Random.Range(-1.0f, 1.0f);
            _direction.y = UnityEngine.Random.Range(-1.0f, 1.0f);
            _direction.Normalize();

            _logoSize *= 0.5f;

            _parentRectTransform = transform as RectTransform;
        }

        public void Update()
        {
            var position = LogoRectTransform.localPosition + _direction * Time.deltaTime * Speed;
            // The test uses the next frame's position. Setting the sign through Abs, rather than
            // flipping it, keeps the logo from jittering while it stays past an edge. Example:
            // rect x -500, width 1000, half-width 128 means a bounce once x passes 372.
            if (position.x + _logoSize.x > _parentRectTransform.rect.x + _parentRectTransform.rect.width)
            {
                _direction.x = -Mathf.Abs(_direction.x);
            }
            else if (position.x - _logoSize.x < _parentRectTransform.rect.x)
            {
                _direction.x = Mathf.Abs(_direction.x);
            }

            if (position.y + _logoSize.y > _parentRectTransform.rect.y + _parentRectTransform.rect.height)
            {
                _direction.y = -Mathf.Abs(_direction.y);
            }
            else if (position.y - _logoSize.y < _parentRectTransform.rect.y)
            {
                _direction.y = Mathf.Abs(_direction.y);
            }

            LogoRectTransform.Translate(_direction * Time.deltaTime * Speed);
        }

        public void Kill()
        {
            State = ScreenSaverState.Killing;

            Anim anim = gameObject.AddComponent<Anim>();
            anim.Duration = 0.1f;
            // Alpha goes from 1 to 0 as the animation progress p rises.
            anim.OnProgress = delegate (float p) { LogoCanvas.alpha = 1 - p; };
            anim.OnFinish = delegate
            {
                LogoCanvas.alpha = 0;
                // State becomes Killed before the object is destroyed, so WaitKillOver loops stop.
                State = ScreenSaverState.Killed;
                Destroy(this.gameObject);
            };
        }
    }
}
