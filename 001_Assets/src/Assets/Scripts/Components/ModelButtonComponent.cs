using Assets.Scripts.Components.Stage;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The off-screen model of a menu button: its poster and title, drawn into the stage's atlas
    /// that the visible buttons show a slice of.
    /// </summary>
    public class ModelButtonComponent : MonoBehaviour
    {
        public Image Poster;
        public Text Title;

        public MenuSettings MenuSettings { get; set; }

        public Renvetec.Api.Common.Button Button { get; set; }

        public StageComponent ParentStage { get; set; }

        public void SetTexture(Sprite sprite)
        {
            if (Poster == null)
                return;

            Poster.sprite = sprite;
            Poster.enabled = sprite != null;
        }

        /// <summary>
        /// Shows the title when there is no poster or the menu asks for it, then has the atlas
        /// redrawn.
        /// </summary>
        public void Refresh()
        {
            if (Title != null)
            {
                Title.text = Button != null ? Button.Text : string.Empty;
                bool hasPoster = Poster != null && Poster.sprite != null;
                Title.gameObject.SetActive(!hasPoster || (MenuSettings != null && MenuSettings.ForceTitleVisible));
            }

            if (ParentStage != null)
                ParentStage.SetDirty(true);
        }
    }
}
