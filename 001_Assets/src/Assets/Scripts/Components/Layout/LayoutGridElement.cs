using UnityEngine;

namespace Assets.Scripts.Components.Layout
{
    /// <summary>
    /// An element placed and scaled relative to the rectangle it sits in (the grid when it has no
    /// parent rectangle): position (0,0) is the bottom-left corner, (1,1) the top-right one.
    /// </summary>
    public class LayoutGridElement : LayoutGridBaseElement
    {
        public Vector2 RelativePosition = new Vector2(0.5f, 0.5f);
        public Vector2 RelativeScale = Vector2.one;

        public Vector3 GetScale()
        {
            return new Vector3(RelativeScale.x, RelativeScale.y, 1f);
        }

        public override void Apply(Vector2 gridSize)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null)
                return;

            RectTransform parent = transform.parent != null ? transform.parent.GetComponent<RectTransform>() : null;
            Vector2 size = parent != null ? parent.rect.size : gridSize;
            rectTransform.anchoredPosition = ToGridPosition(RelativePosition, size);
            rectTransform.localScale = GetScale();
        }

        /// <summary>
        /// The position from the centre of a rectangle of the given size of a relative position.
        /// </summary>
        public static Vector2 ToGridPosition(Vector2 relativePosition, Vector2 gridSize)
        {
            return new Vector2((relativePosition.x - 0.5f) * gridSize.x, (relativePosition.y - 0.5f) * gridSize.y);
        }
    }
}
