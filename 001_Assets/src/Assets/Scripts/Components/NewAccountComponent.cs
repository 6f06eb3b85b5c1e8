/*
 * Form for creating an account, which hands its data to a licence agreement popup. Validate checks
 * the email and password, builds a NewAccountInformation, loads the popup and hides the form. The
 * popup gets this form and the login form as parents and shares the same information object, so
 * BackFromCluf can show the error it carries. Cancel, by button or by the view's cancel, brings
 * back the login form and destroys this one.
 */
using System.Collections;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The new account form. Validating it shows the licence agreement, which creates the account;
    /// cancelling it goes back to the login form.
    /// </summary>
    [RequireComponent(typeof(ViewComponent))]
    public class NewAccountComponent : MonoBehaviour
    {
        private const string ClufView = "ContextualViews/Account/ClufPopup";

        public InputField Email;
        public InputField Password;
        public InputField FirstName;
        public InputField LastName;
        public Text ErrorMessage;
        public Button ValidateButton;
        public Button CancelButton;

        /// <summary>
        /// Shared with the agreement popup; its Error is read back in BackFromCluf.
        /// </summary>
        private NewAccountInformation _information;

        /// <summary>
        /// The login form to show again on cancel; may be null.
        /// </summary>
        public LogInComponent Parent { get; set; }

        private void Awake()
        {
            Email.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            Password.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            FirstName.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            LastName.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            ValidateButton.onClick.AddListener(Validate);
            CancelButton.onClick.AddListener(Cancel);

            var view = GetComponent<ViewComponent>();
            // Cancelling must go through Cancel so the login form is shown again before this form
            // is destroyed.
            view.DestroyOnCancel = false;
            view.OnCancel.AddListener(Cancel);
        }

        private void Start()
        {
            var view = GetComponent<ViewComponent>();
            view.SelectedElement = Email.gameObject;
            view.FocusIn();
        }

        public void Validate()
        {
            // Only the email and password are required; a whitespace-only email counts as missing,
            // the names may be empty.
            if (string.IsNullOrWhiteSpace(Email.text) || string.IsNullOrEmpty(Password.text))
            {
                ErrorMessage.text = LocalizationComponent.TranslateText("LogInPopup.MissingParameter");
                return;
            }

            _information = new NewAccountInformation
            {
                Email = Email.text.Trim(),
                Password = Password.text,
                FirstName = FirstName.text,
                LastName = LastName.text,
                Error = Renvetec.Api.Common.ErrorCode.None
            };

            StartCoroutine(ShowClufCoroutine());
        }

        /// <summary>
        /// The agreement was left or the account could not be created: the form is shown again,
        /// with the error if there is one.
        /// </summary>
        public void BackFromCluf()
        {
            gameObject.SetActive(true);

            // The error code is put into the translated message's format placeholder.
            ErrorMessage.text = _information == null || _information.Error == Renvetec.Api.Common.ErrorCode.None
                ? string.Empty
                : string.Format(LocalizationComponent.TranslateText("Messages.NewAccountFailed"), _information.Error);

            GetComponent<ViewComponent>().FocusIn();
        }

        public void Cancel()
        {
            GetComponent<ViewComponent>().FocusOut();
            if (Parent != null)
            {
                Parent.SetActive(true);
            }

            Destroy(gameObject);
        }

        private IEnumerator ShowClufCoroutine()
        {
            ClufPopupComponent cluf = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<ClufPopupComponent>(ClufView, RootController.Instance.Canvas.gameObject, result => cluf = result));

            // If the popup fails to load, the form stays visible and no message is shown.
            if (cluf == null)
            {
                yield break;
            }

            cluf.LogInParent = Parent;
            cluf.NewAccountParent = this;
            cluf.AccountInformation = _information;
            // The form is hidden only after the popup is wired, so BackFromCluf can show it again.
            gameObject.SetActive(false);
        }
    }
}
