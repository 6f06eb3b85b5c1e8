using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Components.NavigationHelpers
{
    /// <summary>
    /// A screen or popup that takes the keyboard focus. While it is the active view, Escape
    /// cancels it, left and right arrows and the play key raise their events.
    /// </summary>
    public class ViewComponent : MonoBehaviour
    {
        /// <summary>
        /// Selected when the view takes the focus; kept up to date when it loses it.
        /// </summary>
        public GameObject SelectedElement;

        /// <summary>
        /// True for the media center's menus.
        /// </summary>
        public bool IsMenuView;

        /// <summary>
        /// No screensaver starts while this view has the focus.
        /// </summary>
        public bool ForbidScreenSaver;

        /// <summary>
        /// Cancel also destroys the view.
        /// </summary>
        public bool DestroyOnCancel = true;

        public UnityEvent OnCancel = new UnityEvent();

        public UnityEvent OnLeft = new UnityEvent();

        public UnityEvent OnRight = new UnityEvent();

        public UnityEvent OnPlay = new UnityEvent();

        private ViewComponent _previousView;
        private GameObject _previousSelected;

        /// <summary>
        /// Makes this the active view, remembering the one it replaces for FocusOut.
        /// </summary>
        public void FocusIn()
        {
            NavigationController navigation = NavigationController.Instance;
            if (navigation == null)
                return;

            if (navigation.CurrentActiveView != this)
            {
                _previousView = navigation.CurrentActiveView;
                _previousSelected = navigation.CurrentSelected;
                // The view losing the focus keeps its selection for its next FocusIn.
                if (_previousView != null && _previousSelected != null)
                    _previousView.SelectedElement = _previousSelected;
            }

            navigation.SetCurentlyActive(this, SelectedElement);
        }

        /// <summary>
        /// Gives the focus back to the view that had it before FocusIn.
        /// </summary>
        public void FocusOut()
        {
            NavigationController navigation = NavigationController.Instance;
            if (navigation == null || navigation.CurrentActiveView != this)
                return;

            if (navigation.CurrentSelected != null)
                SelectedElement = navigation.CurrentSelected;

            ViewComponent previous = _previousView;
            _previousView = null;
            if (previous != null)
            {
                navigation.SetCurentlyActive(previous, _previousSelected != null ? _previousSelected : previous.SelectedElement);
            }
        }

        /// <summary>
        /// A view destroyed while it has the focus (a popup closing itself) gives it back.
        /// </summary>
        private void OnDestroy()
        {
            FocusOut();
        }

        private void Update()
        {
            NavigationController navigation = NavigationController.Instance;
            if (navigation == null || navigation.CurrentActiveView != this)
                return;

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Cancel();
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                OnLeft.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                OnRight.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                OnPlay.Invoke();
            }
        }

        private void Cancel()
        {
            if (OnCancel != null)
                OnCancel.Invoke();

            if (DestroyOnCancel)
            {
                FocusOut();
                Destroy(gameObject);
            }
        }
    }
}
