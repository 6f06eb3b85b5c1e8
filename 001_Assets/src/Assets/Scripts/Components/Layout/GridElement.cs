using UnityEngine;

namespace Assets.Scripts.Components.Layout
{
    /// <summary>
    /// Sized as a share of its parent's rectangle: RelativeSize (0.5, 1) is half as wide and as
    /// tall as the parent.
    /// </summary>
    public class GridElement : MonoBehaviour
    {
        [SerializeField] private Vector2 _relativeSize = Vector2.one;
        private RectTransform _parent;

        public Vector2 RelativeSize
        {
            get { return _relativeSize; }
            set
            {
                _relativeSize = value;
                Recalculate();
            }
        }

        /// <summary>
        /// The rectangle the size is taken from; the element's own parent when not set.
        /// </summary>
        public RectTransform Parent
        {
            set
            {
                _parent = value;
                Recalculate();
            }
        }

        public void Recalculate()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            RectTransform parent = _parent != null ? _parent : (transform.parent != null ? transform.parent.GetComponent<RectTransform>() : null);
            if (rectTransform == null || parent == null)
                return;

            Vector2 size = parent.rect.size;
            rectTransform.sizeDelta = new Vector2(size.x * _relativeSize.x, size.y * _relativeSize.y);
        }
    }
}
