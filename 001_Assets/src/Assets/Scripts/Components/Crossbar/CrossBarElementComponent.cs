using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Components.Layout;
using Assets.Scripts.Models.MenuBar;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Crossbar
{
    /// <summary>
    /// One item of the menu bar's vertical list: icon, label and, for toggles, its switch. It
    /// moves to the grid slot it is given, smoothly or at once.
    /// </summary>
    public class CrossBarElementComponent : CrossBarItemComponent
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _label;
        [SerializeField] private Toggle _toggle;
        [SerializeField] private Popup _popup;

        private MenuBarItem _item;
        private LayoutGridHandler _gridHandler;
        private Vector2 _targetPosition;
        private Vector3 _targetScale = Vector3.one;
        private float _moveTime = -1f;

        public void InitItem(MenuBarItem item)
        {
            _item = item;

            if (_label != null)
                _label.text = string.IsNullOrEmpty(item.Label) ? string.Empty : LocalizationComponent.TranslateText(item.Label);

            if (_icon != null)
            {
                _icon.gameObject.SetActive(!string.IsNullOrEmpty(item.LogoResources));
                if (!string.IsNullOrEmpty(item.LogoResources))
                    StartCoroutine(LoadIcon(item.LogoResources));
            }

            if (_toggle != null)
            {
                bool isToggle = item.ItemType == MenuBarItemTypes.Toggle;
                _toggle.gameObject.SetActive(isToggle);
                if (isToggle)
                {
                    // The state is set before listening, so showing it does not call the handler.
                    _toggle.isOn = item.IsOn != null && item.IsOn();
                    if (item.OnToggleValueChange != null)
                        _toggle.onValueChanged.AddListener(item.OnToggleValueChange);
                }
            }
        }

        private IEnumerator LoadIcon(string logoResources)
        {
            Sprite sprite = null;
            yield return StartCoroutine(RenvetecBusiness.Instance.GetSpriteFromBundle(logoResources, result => { sprite = result; }));
            if (sprite != null)
                _icon.sprite = sprite;
        }

        public void SetGridHandler(LayoutGridHandler handler)
        {
            _gridHandler = handler;
        }

        /// <summary>
        /// Moves the item to a slot of the grid; smooth glides there, otherwise it jumps.
        /// </summary>
        public void SetGridData(Vector2 relativePosition, Vector2 relativeScale, bool smooth = false)
        {
            // Placed in the rectangle it sits in, like the grid's own elements.
            RectTransform parent = transform.parent != null ? transform.parent.GetComponent<RectTransform>() : null;
            Vector2 size = parent != null ? parent.rect.size : (_gridHandler != null ? _gridHandler.Size : Vector2.zero);
            _targetPosition = LayoutGridElement.ToGridPosition(relativePosition, size);
            _targetScale = new Vector3(relativeScale.x, relativeScale.y, 1f);

            if (smooth)
            {
                _moveTime = 0f;
            }
            else
            {
                _moveTime = -1f;
                Place(_targetPosition, _targetScale);
            }
        }

        /// <summary>
        /// The popup that chooses this item's value (slideshow speed and transition), or null.
        /// </summary>
        public Popup GetPopup()
        {
            if (_item == null)
                return null;

            switch (_item.ItemType)
            {
                case MenuBarItemTypes.SlideshowSpeedButton:
                case MenuBarItemTypes.SlideshowTransitionTypeButton:
                    return _popup;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A toggle switches (which calls its handler); any other item runs its action.
        /// </summary>
        public void OnClick()
        {
            if (_item == null)
                return;

            if (_item.ItemType == MenuBarItemTypes.Toggle && _toggle != null)
            {
                _toggle.isOn = !_toggle.isOn;
                return;
            }

            if (_item.OnClick != null)
                _item.OnClick();
        }

        private void Update()
        {
            if (_moveTime < 0f)
                return;

            _moveTime += Time.deltaTime;
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null)
                return;

            float t = Mathf.Clamp01(_moveTime / MoveDuration);
            Place(Vector2.Lerp(rectTransform.anchoredPosition, _targetPosition, t),
                Vector3.Lerp(rectTransform.localScale, _targetScale, t));
            if (t >= 1f)
                _moveTime = -1f;
        }

        private void Place(Vector2 position, Vector3 scale)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null)
                return;

            rectTransform.anchoredPosition = position;
            rectTransform.localScale = scale;
        }
    }
}
