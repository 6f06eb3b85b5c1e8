using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The on-screen remote used while a video plays on another player: hidden until shown, its
    /// keys (VirtualRemote.VirtualRemoteKeyComponent) send their key to that player.
    /// </summary>
    public class VirtualRemoteComponent : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Shown, the remote takes the focus on its first key.
        /// </summary>
        public void HideOrShow(bool show)
        {
            gameObject.SetActive(show);
            var first = show ? GetComponentInChildren<Selectable>() : null;
            if (first != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(first.gameObject);
            }
        }
    }
}
