/*
 * Drives the login panel: it maps API error codes and timeout kinds to localization keys, which it
 * shows as error notifications. It also opens the account creation and password reset views and
 * hides or reshows its popup. The create-account and reset-password coroutines load a view from an
 * asset bundle, give it this component as Parent and only then hide the popup. SetActive(true)
 * brings the panel back with the stored credentials, and LogIn raises OnLogin before destroying
 * the panel.
 */
using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Renvetec.Api.Common;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Login panel; typed email and password are mirrored into RenvetecBusiness so they survive the
    /// panel being hidden or recreated.
    /// </summary>
    public class LogInComponent : MonoBehaviour
    {
        public InputField Email;
        public InputField Password;

        public UnityEvent OnLogin;

        public GameObject LoginPopup;

        public void Start()
        {
            Email.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            Password.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            // The listeners ignore their argument and copy the field's full text into the shared
            // store.
            Email.onValueChanged.AddListener(a => { RenvetecBusiness.Instance.LastTypedEmail = Email.text; });
            Password.onValueChanged.AddListener(a => { RenvetecBusiness.Instance.LastTypedPassword = Password.text; });
            Email.text = RenvetecBusiness.Instance.LastTypedEmail;
            Password.text = RenvetecBusiness.Instance.LastTypedPassword;
        }

        public void SetErrorMessage(ErrorCode errorCode)
        {
            switch (errorCode)
            {
                // NoError passes null, which DisplayErrorMessage turns into no notification at
                // all.
                case ErrorCode.NoError:
                    DisplayErrorMessage(null);
                    break;
                case ErrorCode.MissingParameter:
                    DisplayErrorMessage("LogInPopup.MissingParameter");
                    break;
                case ErrorCode.InvalidApiKey:
                    DisplayErrorMessage("LogInPopup.BadApiKey");
                    break;
                case ErrorCode.InvalidLogin:
                    DisplayErrorMessage("LogInPopup.BadCredentials");
                    break;
                // Any other code shows the generic failure text.
                default:
                    DisplayErrorMessage("LogInPopup.Failed");
                    break;
            }
        }

        public void SetErrorMessage(TimeoutTypes timeoutType)
        {
            if (timeoutType == TimeoutTypes.CloudDown)
            {
                DisplayErrorMessage("LogInPopup.CloudDown");
                return;
            }

            // Every timeout kind other than CloudDown is reported as a missing internet
            // connection.
            DisplayErrorMessage("LogInPopup.NoInternet");
        }

        private void DisplayErrorMessage(string uid)
        {
            if (uid == null) return;

            NotifierHelper.Show(LocalizationComponent.TranslateText(uid), NotificationType.Error);
        }

        public void LogIn()
        {
            // Listeners run before Destroy, which Unity defers to the end of the frame, so they
            // can still read Email and Password.
            if (OnLogin != null) OnLogin.Invoke();
            Destroy(gameObject);
        }

        public void CreateAccount()
        {
            StartCoroutine(ShowCreateAccountWindowCoroutine());
        }

        private IEnumerator ShowCreateAccountWindowCoroutine()
        {
            NewAccountComponent newAccountComponent = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<NewAccountComponent>("ContextualViews/Account/NewAccount", RootController.Instance.Canvas.gameObject, result => newAccountComponent = result));

            // If the view failed to load, the login popup stays visible.
            if (newAccountComponent == null)
            {
                yield break;
            }

            // The child view gets this panel as Parent, to show it again on Cancel and to hand it
            // on to the agreement popup; the panel hides only after the view exists.
            newAccountComponent.Parent = this;
            SetActive(false);
        }

        public void RemovePassword()
        {
            StartCoroutine(ShowRemovePasswordCoroutine());
        }

        private IEnumerator ShowRemovePasswordCoroutine()
        {
            ResetPasswordComponent resetPasswordComponent = null;
            // Same flow as account creation, with the reset password popup.
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<ResetPasswordComponent>("ContextualViews/Account/ResetPasswordPopup", RootController.Instance.Canvas.gameObject, result => resetPasswordComponent = result));

            if (resetPasswordComponent == null)
            {
                yield break;
            }

            resetPasswordComponent.Parent = this;
            SetActive(false);
        }

        /// <summary>
        /// Hides or shows LoginPopup; showing it also moves focus back to this view and reloads the
        /// fields from the values stored while typing.
        /// </summary>
        public void SetActive(bool value)
        {
            LoginPopup.SetActive(value);
            if (value)
            {
                GetComponent<ViewComponent>().FocusIn();
                Email.text = RenvetecBusiness.Instance.LastTypedEmail;
                Password.text = RenvetecBusiness.Instance.LastTypedPassword;
            }
        }

        /// <summary>
        /// Fills the fields with the new account's credentials and logs in, which destroys this
        /// panel.
        /// </summary>
        public void NewUser(string email, string password)
        {
            Email.text = email;
            Password.text = password;
            LogIn();
        }

        public void Back()
        {
            // Expects a ViewComponent on the same GameObject; OnCancel is raised only when one is
            // set.
            var viewComponent = GetComponent<ViewComponent>();
            if (viewComponent.OnCancel != null) viewComponent.OnCancel.Invoke();
        }
    }
}
