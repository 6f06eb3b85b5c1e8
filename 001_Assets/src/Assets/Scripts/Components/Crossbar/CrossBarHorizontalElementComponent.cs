/*
 * One panel of the menu bar's horizontal row, which shows a translated title and an icon loaded
 * from an asset bundle. The row places it by calling SetTransform, either snapping it at once or
 * starting a glide that Update plays out over MoveDuration. _moveTime is both the glide clock and
 * the idle flag: a negative value means no glide is running.
 */
using System.Collections;
using Assets.Scripts.Business;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Crossbar
{
    /// <summary>
    /// One panel of the menu bar's horizontal row: its icon and title, placed on a slot of the
    /// row.
    /// </summary>
    public class CrossBarHorizontalElementComponent : CrossBarItemComponent
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _title;

        private Vector3 _targetPosition;
        private Vector3 _targetScale = Vector3.one;
        /// <summary>
        /// -1 means idle; SetTransform resets it to 0 to start a glide.
        /// </summary>
        private float _moveTime = -1f;

        public void Init(string iconResources, string title)
        {
            // An empty or null title clears the text rather than being sent for translation.
            if (_title != null)
                _title.text = string.IsNullOrEmpty(title) ? string.Empty : LocalizationComponent.TranslateText(title);

            if (_icon != null && !string.IsNullOrEmpty(iconResources))
                StartCoroutine(LoadIcon(iconResources));
        }

        /// <summary>
        /// Waits for the bundle loader's callback; a null sprite leaves the current icon unchanged.
        /// </summary>
        private IEnumerator LoadIcon(string iconResources)
        {
            Sprite sprite = null;
            yield return StartCoroutine(RenvetecBusiness.Instance.GetSpriteFromBundle(iconResources, result => { sprite = result; }));
            if (sprite != null)
                _icon.sprite = sprite;
        }

        /// <summary>
        /// Moves the panel to a world position and scale; smooth glides there, otherwise it jumps.
        /// </summary>
        public void SetTransform(Vector3 position, Vector3 scale, bool smooth)
        {
            _targetPosition = position;
            _targetScale = scale;
            if (smooth)
            {
                // The new target is picked up on the next Update; any glide already running
                // restarts from the current transform.
                _moveTime = 0f;
            }
            else
            {
                // Stops any running glide, so it cannot later pull the panel away from this
                // snapped position.
                _moveTime = -1f;
                transform.position = position;
                transform.localScale = scale;
            }
        }

        private void Update()
        {
            if (_moveTime < 0f)
                return;

            _moveTime += Time.deltaTime;
            float t = Mathf.Clamp01(_moveTime / MoveDuration);
            // Lerps from the current position rather than from a fixed start, so the motion eases
            // out; at t = 1 it lands exactly on the target. With MoveDuration 0.15, t is 0.5 after
            // 0.075 s.
            transform.position = Vector3.Lerp(transform.position, _targetPosition, t);
            transform.localScale = Vector3.Lerp(transform.localScale, _targetScale, t);
            // Once the target is reached, the panel goes back to idle so Update costs nothing.
            if (t >= 1f)
                _moveTime = -1f;
        }
    }
}
