/*
 * Gives a UI button its caption, then binds the described element's click action as the button's
 * only click listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class ButtonElementComponent : ElementComponent 
    {
        public Button Button;

        void Start () 
        {
            Init();
        }

        public override void Init()
        {
            base.Init();

            // Replacing onClick with a fresh event before adding the listener means calling Init
            // again does not stack duplicate click handlers.
            if (Button != null && UiElement != null)
            {
                Button.onClick = new Button.ButtonClickedEvent();

                if (UiElement.OnClickAction != null)
                {
                    Button.onClick.AddListener(UiElement.OnClickAction.Invoke);
                }
            }
        }

        /// <summary>
        /// Exposes the button so code working with the base type can reach the control that takes
        /// selection.
        /// </summary>
        public override Selectable MainSelectable
        {
            get { return Button; }
        }
    }
}
