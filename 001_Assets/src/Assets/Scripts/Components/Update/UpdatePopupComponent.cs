/*
 * Fills an update popup on Start: the player text is set from localization, and the logo shows
 * MediaCenterLogo at full opacity. Update does nothing.
 */
namespace Assets.Scripts.Components.Update
{
    using Assets.Scripts.Controllers;
    using Assets.Scripts.Controllers.Applications;
    using Assets.Scripts.Helpers;
    using Assets.Scripts.Helpers.UpdateHelpers;
    using JsonFx.Json;
    using Renvetec.Api.Common.Results;
    using UnityEngine;
    using UnityEngine.UI;

    public class UpdatePopupComponent : MonoBehaviour
    {
        public Text PlayerText;

        public Image Logo;
        public Sprite MediaCenterLogo;
        public Sprite ExplorerLogo;

        public Button UpdateButton;

        private void Start()
        {
            this.PlayerText.text = LocalizationComponent.TranslateText("Update.UpdatePlayer");
            this.Logo.sprite = MediaCenterLogo;
            // White with alpha 1 draws the sprite fully opaque and in its own colours.
            this.Logo.color = new Color(1f, 1f, 1f, 1f);
        }

        private void Update()
        {
        }

    }
}
