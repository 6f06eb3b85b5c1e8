/*
 * Base component that links a scene object to its UiElement description and applies that
 * description in Init, which subclasses extend.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class ElementComponent : MonoBehaviour 
    {
        public Text Caption;

        public UiElement UiElement { get; set; }

        void Start () 
        {
        }

        void Update () 
        {
        }

        /// <summary>
        /// The base has no selectable control and returns null; subclasses return their own
        /// control.
        /// </summary>
        public virtual Selectable MainSelectable
        {
            get { return null; }
        }

        /// <summary>
        /// With no UiElement this does nothing; the caption is copied only when both the element
        /// and the Caption field are set.
        /// </summary>
        public virtual void Init()
        {
            if (UiElement == null)
            {
                return;
            }

            if (Caption != null)
            {
                Caption.text = UiElement.Caption;
            }
        }
    }
}
