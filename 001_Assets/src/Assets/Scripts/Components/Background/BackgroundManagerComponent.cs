using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Background
{
    /// <summary>
    /// A full-screen picture behind (or over) the media center's screens. Setting the picture
    /// that is already shown does nothing.
    /// </summary>
    public class BackgroundManagerComponent : MonoBehaviour
    {
        public Image Target;

        public string CurrentKey { get; private set; }

        public void SetImage(string key, Sprite sprite)
        {
            if (key == CurrentKey && Target.sprite == sprite)
            {
                return;
            }

            CurrentKey = key;
            Target.sprite = sprite;
            Target.enabled = sprite != null;
        }
    }
}
