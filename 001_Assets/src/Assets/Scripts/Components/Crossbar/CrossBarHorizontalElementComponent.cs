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
    public class CrossBarHorizontalElementComponent : MonoBehaviour
    {
        private const float MoveDuration = 0.15f;

        [SerializeField] private Image _icon;
        [SerializeField] private Text _title;
        [SerializeField] private GameObject _selection;

        private bool _active;
        private Vector3 _targetPosition;
        private Vector3 _targetScale = Vector3.one;
        private float _moveTime = -1f;

        public void Init(string iconResources, string title)
        {
            if (_title != null)
                _title.text = string.IsNullOrEmpty(title) ? string.Empty : LocalizationComponent.TranslateText(title);

            if (_icon != null && !string.IsNullOrEmpty(iconResources))
                StartCoroutine(LoadIcon(iconResources));
        }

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
                _moveTime = 0f;
            }
            else
            {
                _moveTime = -1f;
                transform.position = position;
                transform.localScale = scale;
            }
        }

        public void SetSelected(bool selected)
        {
            if (_selection != null)
                _selection.SetActive(selected);
        }

        public void SetActive(bool active, bool immediate)
        {
            _active = active;
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null || immediate)
            {
                if (canvasGroup != null)
                    canvasGroup.alpha = active ? 1f : 0f;
                gameObject.SetActive(active);
                return;
            }

            gameObject.SetActive(true);
            StartCoroutine(Fade(canvasGroup, active));
        }

        public bool IsActive()
        {
            return _active;
        }

        private void Update()
        {
            if (_moveTime < 0f)
                return;

            _moveTime += Time.deltaTime;
            float t = Mathf.Clamp01(_moveTime / MoveDuration);
            transform.position = Vector3.Lerp(transform.position, _targetPosition, t);
            transform.localScale = Vector3.Lerp(transform.localScale, _targetScale, t);
            if (t >= 1f)
                _moveTime = -1f;
        }

        private IEnumerator Fade(CanvasGroup canvasGroup, bool active)
        {
            float from = canvasGroup.alpha;
            float to = active ? 1f : 0f;
            float time = 0f;
            while (time < MoveDuration)
            {
                time += Time.deltaTime;
                canvasGroup.alpha = Mathf.Lerp(from, to, time / MoveDuration);
                yield return null;
            }

            canvasGroup.alpha = to;
            if (!active && !_active)
                gameObject.SetActive(false);
        }
    }
}
