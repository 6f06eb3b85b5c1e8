using Assets.Scripts.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// Opened instead of the media center on a device that is not a Renvetec player: it says so,
    /// and the confirm key leaves the application.
    /// </summary>
    public class BadDeviceController : AbstractApplicationController
    {
        public Text Message;
        public Button QuitButton;
        public Text QuitLabel;

        private void Start()
        {
            Message.text = LocalizationComponent.TranslateText("Messages.BadDevice");
            QuitLabel.text = LocalizationComponent.TranslateText("Button.Ok");
            QuitButton.onClick.AddListener(Exit);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
            {
                Exit();
            }
        }
    }
}
