using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components.Layout
{
    /// <summary>
    /// Lays its registered elements out relative to its own rectangle, again whenever that size
    /// changes.
    /// </summary>
    public class LayoutGridHandler : MonoBehaviour
    {
        private readonly List<LayoutGridBaseElement> _elements = new List<LayoutGridBaseElement>();
        private Vector2 _lastSize;

        public Vector2 Size
        {
            get
            {
                RectTransform rectTransform = GetComponent<RectTransform>();
                return rectTransform != null ? rectTransform.rect.size : Vector2.zero;
            }
        }

        public void Register(LayoutGridBaseElement element)
        {
            if (element == null)
                return;

            if (!_elements.Contains(element))
                _elements.Add(element);

            element.Apply(Size);
        }

        private void Update()
        {
            Vector2 size = Size;
            if (size == _lastSize)
                return;

            _lastSize = size;
            // Destroyed elements are dropped as they are found.
            _elements.RemoveAll(e => e == null);
            foreach (LayoutGridBaseElement element in _elements)
            {
                element.Apply(size);
            }
        }
    }
}
