using Assets.Scripts.Business;
using UnityEngine;

namespace Assets.Scripts.Components.VirtualRemote
{
    /// <summary>
    /// One key of the virtual remote: pressing it sends its key code to the player in use.
    /// </summary>
    public class VirtualRemoteKeyComponent : MonoBehaviour
    {
        /// <summary>
        /// The player's key name, e.g. "KEYCODE_MEDIA_PLAY".
        /// </summary>
        public string KeyCode;

        /// <summary>
        /// From the key's button.
        /// </summary>
        public void Press()
        {
            if (string.IsNullOrEmpty(KeyCode) || string.IsNullOrEmpty(RenvetecRemoteControlClient.Target))
                return;

            StartCoroutine(RenvetecRemoteControlClient.Press(KeyCode, 1, null));
        }
    }
}
