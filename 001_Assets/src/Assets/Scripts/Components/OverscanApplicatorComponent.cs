using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Keeps the object it is on above the bottom overscan margin of the configuration, and
    /// applies it again each time the root controller asks for it.
    /// </summary>
    public class OverscanApplicatorComponent : MonoBehaviour
    {
        private void Start()
        {
            if (RootController.Instance != null)
            {
                RootController.Instance.OnRefreshOverscan += Apply;
            }

            Apply();
        }

        private void OnDestroy()
        {
            if (RootController.Instance != null)
            {
                RootController.Instance.OnRefreshOverscan -= Apply;
            }
        }

        private void Apply()
        {
            var rect = transform as RectTransform;
            if (rect == null)
            {
                return;
            }

            var overscan = RenvetecBusiness.Instance.Configuration.OverscanConfig;
            var bottom = overscan == null ? 0f : overscan.Bottom;
            rect.offsetMin = new Vector2(rect.offsetMin.x, bottom);
        }
    }
}
