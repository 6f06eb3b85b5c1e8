using UnityEngine;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// One row of the image picker: the pictures shown side by side.
    /// </summary>
    public class ImagePickerElementBundle
    {
        public ImagePickerElement[] List { get; set; }
    }

    /// <summary>
    /// One picture to choose: its id, the picture itself and its name (a translation key).
    /// </summary>
    public class ImagePickerElement
    {
        public string Id { get; set; }

        public Texture2D Texture { get; set; }

        public string IconName { get; set; }

        public string Name { get; set; }
    }
}
