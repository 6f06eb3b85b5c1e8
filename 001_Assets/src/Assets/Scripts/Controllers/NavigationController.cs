using Assets.Scripts.Components;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Synopsis;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Knows which view has the keyboard focus and which element is selected in it.
    /// </summary>
    public class NavigationController : MonoBehaviour
    {
        public static NavigationController Instance { get; private set; }

        /// <summary>
        /// The view that has the focus; null once it is destroyed.
        /// </summary>
        public ViewComponent CurrentActiveView { get; private set; }

        public GameObject CurrentSelected
        {
            get
            {
                return EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Gives the focus to the view and selects the element in it.
        /// </summary>
        public void SetCurentlyActive(ViewComponent view, GameObject selected)
        {
            CurrentActiveView = view;

            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(selected);
            }
        }

        public bool HasFocus(ViewComponent view)
        {
            return view != null && CurrentActiveView == view;
        }

        public bool IsCurrentViewForbidsScreenSaver()
        {
            return CurrentActiveView != null && CurrentActiveView.ForbidScreenSaver;
        }

        public bool IsCurrentViewSyno()
        {
            return CurrentActiveView != null && CurrentActiveView.GetComponent<SynopsisComponent>() != null;
        }

        public bool IsCurrentViewShowcaseMenu()
        {
            return CurrentActiveView != null && CurrentActiveView.GetComponent<ShowcaseMenuComponent>() != null;
        }
    }
}
