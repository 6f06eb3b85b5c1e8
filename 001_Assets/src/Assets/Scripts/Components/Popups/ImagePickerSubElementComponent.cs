using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// One picture of an image picker row; a click picks it.
    /// </summary>
    public class ImagePickerSubElementComponent : MonoBehaviour
    {
        public Image Image;
        public Text NameTarget;

        private Sprite _sprite;

        public string Id { get; set; }

        public string IconName { get; set; }

        public string Name { get; set; }

        public void SetImage(Sprite sprite)
        {
            // The sprite made for the previous picture is released.
            if (_sprite != null && _sprite != sprite)
                Destroy(_sprite);
            _sprite = sprite;
        }

        public void Refresh()
        {
            if (Image != null)
            {
                Image.sprite = _sprite;
                Image.enabled = _sprite != null;
            }

            gameObject.name = string.IsNullOrEmpty(IconName) ? "ImagePicker_" + Id : IconName;
        }

        /// <summary>
        /// From the picture's button.
        /// </summary>
        public void OnClick()
        {
            ImagePickerComponent picker = GetComponentInParent<ImagePickerComponent>();
            if (picker != null)
                picker.Pick(this);
        }
    }
}
