using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// An application opened by the root controller: its own canvas, and what to do when it
    /// exits.
    /// </summary>
    public abstract class AbstractApplicationController : MonoBehaviour
    {
        /// <summary>
        /// The application's main canvas, the parent of its views and popups.
        /// </summary>
        public GameObject Canvas;

        public Action OnExit { get; set; }

        /// <summary>
        /// Turns pointer input on the application's canvases on or off.
        /// </summary>
        public void setCanvasRaycasterActive(bool active)
        {
            foreach (var raycaster in GetComponentsInChildren<GraphicRaycaster>(true))
            {
                raycaster.enabled = active;
            }
        }

        /// <summary>
        /// Leaves the application through OnExit.
        /// </summary>
        protected void Exit()
        {
            if (OnExit != null)
            {
                OnExit();
            }
        }
    }
}
