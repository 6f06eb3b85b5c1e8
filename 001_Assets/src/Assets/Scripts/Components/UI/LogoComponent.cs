using UnityEngine;

namespace Assets.Scripts.Components.UI
{
    /// <summary>
    /// A technical logo of a synopsis: shown as a picture, or as a text when there is none.
    /// </summary>
    public class LogoComponent : MonoBehaviour
    {
        public GameObject LogoText;
        public GameObject LogoImage;
    }
}
