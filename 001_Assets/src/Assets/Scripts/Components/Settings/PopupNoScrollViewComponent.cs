using Assets.Scripts.Components.NavigationHelpers;
using UnityEngine;

namespace Assets.Scripts.Components.Settings
{
    /// <summary>
    /// A popup window of the settings whose content fits without scrolling.
    /// </summary>
    public class PopupNoScrollViewComponent : MonoBehaviour
    {
        /// <summary>
        /// Closes the popup: the focus goes back to the view it was opened from.
        /// </summary>
        public void Destroy()
        {
            var view = GetComponent<ViewComponent>();
            if (view != null)
            {
                view.FocusOut();
            }

            Destroy(gameObject);
        }
    }
}
