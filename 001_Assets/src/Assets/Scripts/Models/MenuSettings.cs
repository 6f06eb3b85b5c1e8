using Renvetec.Api.Common;

namespace Assets.Scripts.Models
{
    /// <summary>
    /// Look of one menu in a theme (read from the theme's JSON): button and picture sizes, zoom,
    /// selection border and shadow, background.
    /// </summary>
    public class MenuSettings
    {
        public MenuCode MenuCode { get; set; }

        public float ButtonWidth { get; set; }

        public float ButtonHeight { get; set; }

        /// <summary>
        /// Size the posters are downloaded at.
        /// </summary>
        public int TextureWidth { get; set; }

        public int TextureHeight { get; set; }

        public float ZoomSelected { get; set; }

        public float ZoomUnselected { get; set; }

        public bool ForceTitleVisible { get; set; }

        public string SelectionBorderPrefab { get; set; }

        /// <summary>
        /// "Front" draws the border over the button, anything else behind it.
        /// </summary>
        public string SelectionBorderPosition { get; set; }

        public Thickness SelectionBorderMargin { get; set; }

        public string ButtonShadowPrefab { get; set; }

        /// <summary>
        /// Background picture name, before the theme variation is added.
        /// </summary>
        public string Background { get; set; }

        public PageMenuSettings PageMenuSettings { get; set; }
    }
}
