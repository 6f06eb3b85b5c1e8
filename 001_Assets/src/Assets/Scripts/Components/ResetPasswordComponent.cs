/*
 * Awake routes both buttons and the view's cancel to Back, and Start translates the disclaimer and
 * focuses the send button. Back releases the focus, shows the Parent login form again when one was
 * set, and destroys this view.
 */
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Forgotten password: a password is reset by the support, which this view can write to.
    /// Leaving it goes back to the login form.
    /// </summary>
    [RequireComponent(typeof(ViewComponent))]
    public class ResetPasswordComponent : MonoBehaviour
    {
        public Text Disclaimer;
        public Button SendMailButton;
        public Button BackButton;

        public LogInComponent Parent { get; set; }

        private void Awake()
        {
            SendMailButton.onClick.AddListener(SendMail);
            BackButton.onClick.AddListener(Back);

            var view = GetComponent<ViewComponent>();
            view.DestroyOnCancel = false;
            view.OnCancel.AddListener(Back);
        }

        private void Start()
        {
            Disclaimer.text = LocalizationComponent.TranslateText("ContactSupport.Disclaimer");

            var view = GetComponent<ViewComponent>();
            view.SelectedElement = SendMailButton.gameObject;
            view.FocusIn();
        }

        public void SendMail()
        {
            // The coroutine is started on RootController because a coroutine on this object would
            // stop when Back destroys it right after.
            RootController.Instance.StartCoroutine(RootController.Instance.ContactSupportProcess());
            Back();
        }

        public void Back()
        {
            GetComponent<ViewComponent>().FocusOut();
            // Parent is set by whoever opens this view; when it is null, no form is shown again.
            if (Parent != null)
            {
                Parent.SetActive(true);
            }

            Destroy(gameObject);
        }
    }
}
