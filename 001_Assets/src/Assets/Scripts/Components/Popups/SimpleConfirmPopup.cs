/*
 * Yes/No popup whose buttons and view cancel all go to one Close, which runs the matching action
 * once. Refresh must be called to set the button labels and give the popup focus. WaitForClose
 * lets a coroutine wait until the popup is answered, cancelled or destroyed.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.NavigationHelpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// Yes/No question. The popup destroys itself on an answer or a cancel, after calling the
    /// matching action.
    /// </summary>
    [RequireComponent(typeof(ViewComponent))]
    public class SimpleConfirmPopup : MonoBehaviour
    {
        public Text Title;
        public Text Disclaimer;
        public Button YesButton;
        public Text YesLabel;
        public Button NoButton;
        public Text NoLabel;

        public Action OnYes { get; set; }
        public Action OnNo { get; set; }
        public Action OnCancel { get; set; }

        /// <summary>
        /// Set on the first answer or on destruction; it both stops a second answer and ends
        /// WaitForClose.
        /// </summary>
        private bool _isClosed;

        private void Awake()
        {
            YesButton.onClick.AddListener(ClickYes);
            NoButton.onClick.AddListener(ClickNo);

            var view = GetComponent<ViewComponent>();
            // A cancel goes through ClickCancel so OnCancel runs before the popup is destroyed.
            view.DestroyOnCancel = false;
            view.OnCancel.AddListener(ClickCancel);
        }

        /// <summary>
        /// Shows the answers and gives the popup the focus, Yes selected.
        /// </summary>
        public void Refresh()
        {
            YesLabel.text = LocalizationComponent.TranslateText("Button.Yes");
            NoLabel.text = LocalizationComponent.TranslateText("Button.No");

            var view = GetComponent<ViewComponent>();
            view.SelectedElement = YesButton.gameObject;
            view.FocusIn();
        }

        public void ClickYes()
        {
            Close(OnYes);
        }

        public void ClickNo()
        {
            Close(OnNo);
        }

        public void ClickCancel()
        {
            Close(OnCancel);
        }

        /// <summary>
        /// Ends once the popup is closed.
        /// </summary>
        public IEnumerator WaitForClose()
        {
            while (!_isClosed)
            {
                yield return null;
            }
        }

        private void Close(Action action)
        {
            // Only the first answer counts; later clicks or cancels do nothing.
            if (_isClosed)
            {
                return;
            }

            _isClosed = true;

            if (action != null)
            {
                // The action runs before focus is released and the object destroyed, so it can
                // still use the popup.
                action();
            }

            GetComponent<ViewComponent>().FocusOut();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Marks the popup closed even when destroyed without an answer, so WaitForClose never
            // waits forever.
            _isClosed = true;
        }
    }
}
