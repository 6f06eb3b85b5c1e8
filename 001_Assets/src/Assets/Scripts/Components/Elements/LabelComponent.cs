/*
 * Shows a label's caption text, copied once from its UiElement when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class LabelComponent : MonoBehaviour 
    {
        public Text Caption;

        public UiElement UiElement { get; set; }

        /// <summary>
        /// UiElement must be assigned before Unity calls Start, or the caption is left unchanged.
        /// </summary>
        void Start () 
        {
            if (UiElement == null)
            {
                return;
            }
            Caption.text = UiElement.Caption;
        }

        void Update () 
        {
        }
    }
}
