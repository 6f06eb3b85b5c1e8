/*
 * Watches every frame whether the EventSystem's selected object is this GameObject. While a
 * handler is set, it invokes OnSelected on each frame that the object stays selected, not just
 * once.
 */
namespace Assets.Scripts.Components.TriggerSelectable
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class TriggerSelectableComponent : MonoBehaviour
    {
        public Action OnSelected;

        public Selectable Selectable;

        private void Start ()
        {
        }

        private void Update ()
        {
            if (this.OnSelected != null)
            {
                // EventSystem.current must exist whenever a handler is set.
                if (EventSystem.current.currentSelectedGameObject == this.gameObject)
                {
                    this.OnSelected();
                }
            }
        }
    }
}
