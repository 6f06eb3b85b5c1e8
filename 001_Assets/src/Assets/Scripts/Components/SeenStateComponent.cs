using Renvetec.Api.Common;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Shows the seen state of a media: the seen icon, the started icon, or neither.
    /// </summary>
    public class SeenStateComponent : MonoBehaviour
    {
        public GameObject SeenIcon;
        public GameObject OngoingIcon;

        public void SetSeenState(SeenState state)
        {
            if (SeenIcon != null)
                SeenIcon.SetActive(state == SeenState.Seen);
            if (OngoingIcon != null)
                OngoingIcon.SetActive(state == SeenState.Ongoing);
        }
    }
}
