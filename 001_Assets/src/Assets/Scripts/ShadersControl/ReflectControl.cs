using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.ShadersControl
{
    /// <summary>
    /// The mirrored copy of a tile's picture drawn under the tile. Refresh copies the picture again
    /// after the tile changed it.
    /// </summary>
    public class ReflectControl : MonoBehaviour
    {
        /// <summary>
        /// The tile picture that is mirrored.
        /// </summary>
        public RawImage Source;

        /// <summary>
        /// The picture that shows the reflection.
        /// </summary>
        public RawImage Reflection;

        public void Refresh()
        {
            if (Source == null || Reflection == null)
                return;

            Reflection.texture = Source.texture;
            // Same part of the texture, upside down.
            var uv = Source.uvRect;
            Reflection.uvRect = new Rect(uv.x, uv.y + uv.height, uv.width, -uv.height);
        }
    }
}
