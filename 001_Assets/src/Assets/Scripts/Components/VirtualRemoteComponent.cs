using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The on-screen remote used while a video plays on another player.
    /// </summary>
    public class VirtualRemoteComponent : MonoBehaviour
    {
        public void HideOrShow(bool show)
        {
            gameObject.SetActive(show);
        }
    }
}
