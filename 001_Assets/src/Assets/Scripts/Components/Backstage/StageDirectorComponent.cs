using Assets.Scripts.Components.Stage;
using UnityEngine;

namespace Assets.Scripts.Components.Backstage
{
    /// <summary>
    /// Decides which stages (the off-screen button atlases of the menus) are drawn: only those of
    /// the menus on screen.
    /// </summary>
    public class StageDirectorComponent : MonoBehaviour
    {
        /// <summary>
        /// Height of the frame the menus are laid out in, in layout units.
        /// </summary>
        public const float FRAME_SIZE_HEIGHT = 1080f;

        private StageComponent[] _activeStages = new StageComponent[0];

        /// <summary>
        /// A size in layout units converted to the render texture of the current screen. With
        /// keepRatio the width follows the height's scale; otherwise it is left as it is.
        /// </summary>
        public static Vector2 AjustWidthHeightToCurrentRenderTextureSize(float width, float height, bool keepRatio)
        {
            var scale = Screen.height > 0 ? Screen.height / FRAME_SIZE_HEIGHT : 1f;
            return new Vector2(keepRatio ? width * scale : width, height * scale);
        }

        /// <summary>
        /// Draws only the given stages from now on (none with null).
        /// </summary>
        public void SetCurrentActiveStages(StageComponent[] stages)
        {
            foreach (var stage in _activeStages)
            {
                if (stage != null)
                {
                    stage.enabled = false;
                }
            }

            _activeStages = stages ?? new StageComponent[0];

            foreach (var stage in _activeStages)
            {
                if (stage != null)
                {
                    stage.enabled = true;
                    stage.SetDirty(true);
                }
            }
        }
    }
}
