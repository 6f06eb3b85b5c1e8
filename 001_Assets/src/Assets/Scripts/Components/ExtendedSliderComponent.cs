using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// A slider that tells when the user drags it and when the drag ends.
    /// </summary>
    public class ExtendedSliderComponent : Slider
    {
        public event Action OnEndDrag;

        /// <summary>
        /// True while the mouse button is held on the slider.
        /// </summary>
        public bool IsDragged { get; private set; }

        private void Update()
        {
            bool held = Input.GetMouseButton(0);
            if (!IsDragged)
            {
                // The slider is selected when it is pressed.
                if (held && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    IsDragged = true;
                return;
            }

            if (held)
                return;

            IsDragged = false;
            if (OnEndDrag != null)
                OnEndDrag();
        }
    }
}
