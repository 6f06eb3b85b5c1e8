using System.Collections.Generic;
using Assets.Scripts.Components.Backstage;
using Assets.Scripts.Models;
using UnityEngine;

namespace Assets.Scripts.Components.Stage
{
    /// <summary>
    /// The off-screen atlas where the buttons of a menu are drawn side by side; each button shows
    /// its own part of it. Each model gets a slot, row by row, the first time it is placed.
    /// </summary>
    public class StageComponent : MonoBehaviour
    {
        public RenderTexture ButtonAtlas;

        private readonly List<ModelButtonComponent> _models = new List<ModelButtonComponent>();
        private bool _isDirty;

        /// <summary>
        /// The part of the atlas (0 to 1 on both axes) where the model is drawn.
        /// </summary>
        public Rect GetUVRectFromModel(ModelButtonComponent model, MenuSettings menuSettings)
        {
            var index = _models.IndexOf(model);
            if (index < 0)
            {
                _models.Add(model);
                index = _models.Count - 1;
            }

            var size = StageDirectorComponent.AjustWidthHeightToCurrentRenderTextureSize(menuSettings.ButtonWidth, menuSettings.ButtonHeight, true);
            var atlasWidth = Mathf.Max(1, ButtonAtlas.width);
            var atlasHeight = Mathf.Max(1, ButtonAtlas.height);
            var columns = Mathf.Max(1, (int)(atlasWidth / Mathf.Max(1f, size.x)));

            var column = index % columns;
            var row = index / columns;

            return new Rect(column * size.x / atlasWidth, row * size.y / atlasHeight, size.x / atlasWidth, size.y / atlasHeight);
        }

        /// <summary>
        /// Asks for the atlas to be drawn again at the end of the frame.
        /// </summary>
        public void SetDirty(bool dirty)
        {
            _isDirty = dirty;
        }

        private void LateUpdate()
        {
            if (!_isDirty)
            {
                return;
            }

            // The buttons are drawn from their models by the camera of the stage; here only the
            // models that are gone give back their slots.
            _isDirty = false;
            _models.RemoveAll(k => k == null);
        }
    }
}
