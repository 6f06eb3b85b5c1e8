/*
 * Popup shown during account creation that switches on its scrollable content gradually and, when
 * confirmed, creates the account described by AccountInformation. Start activates the content in
 * small batches across frames. CreateAccount starts CreateCoroutine, which sends the request and
 * routes the outcome. Success or a known existing account hands the credentials to the login form
 * and destroys both this popup and the new-account form. Any other error records the code and goes
 * back to the form. Update scrolls the text while the Up or Down buttons are held.
 */
using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.UI;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Components
{
    public class ClufPopupComponent : MonoBehaviour
    {
        /// <summary>
        /// Le composant contenant les informations de formulaire de login.
        /// </summary>
        public LogInComponent LogInParent;

        /// <summary>
        /// Le composant contenant les informations du nouvel utilisateur.
        /// </summary>
        public NewAccountComponent NewAccountParent;

        /// <summary>
        /// The content to load in the cluf popup.
        /// </summary>
        public Transform ContentToLoad;

        /// <summary>
        /// The ScrollRect GameObject
        /// </summary>
        public ScrollRect ScrollRect;

        /// <summary>
        /// The amount to scroll.
        /// </summary>
        private const float ScrollStep = 0.005f;

        /// <summary>
        /// Les informations de création de compte.
        /// </summary>
        public NewAccountInformation AccountInformation { get; set; }

        public void CreateAccount()
        {
            StartCoroutine(CreateCoroutine());
        }

        /// <summary>
        /// GetComponentsInChildren also returns ContentToLoad itself. The first wait comes before
        /// the 6th item, then before the 12th, 18th and so on, so five items are activated in the
        /// first frame and six in each later one.
        /// </summary>
        private IEnumerator Start()
        {
            var limiter = 0;
            // Pour chaque élément enfant du content transform.
            foreach (Transform clufContent in ContentToLoad.GetComponentsInChildren<Transform>(true))
            {
                limiter++;
                if (limiter > 5)
                {
                    yield return new WaitForEndOfFrame();
                    limiter = 0;
                }
                // Set active.
                clufContent.gameObject.SetActive(true);
            }
        }

        public IEnumerator CreateCoroutine()
        {
            RegisterResult create = null;
            // The result arrives only through the callback, so create stays null if the callback
            // never runs.
            yield return StartCoroutine(RenvetecCloudClient.CreateAccount(AccountInformation.Email, AccountInformation.Password, AccountInformation.FirstName, AccountInformation.LastName, (result) =>
            {
                create = result;
            }));
            if (create == null)
            {
                // A missing result is handled as a network error, so the branches below always get
                // an error code.
                create = new RegisterResult { ErrorCode = ErrorCode.NetworkError };
            }

            // Only this branch resets AccountInformation.Error to NoError.
            if (create.ErrorCode == ErrorCode.NoError)
            {
                LogInParent.NewUser(AccountInformation.Email, AccountInformation.Password);
                NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.NewAccount"), NotificationType.Information);
                AccountInformation.Error = ErrorCode.NoError;

                Destroy(gameObject);
                Destroy(NewAccountParent.gameObject);
            } 
            else if (create.ErrorCode == ErrorCode.AlreadyPendingConfirmation)
            {
                // Pending and already-existing accounts still pass the credentials to the login
                // form, so the user can sign in with them instead of retrying.
                LogInParent.NewUser(AccountInformation.Email, AccountInformation.Password);
                NotifierHelper.Show(string.Format(LocalizationComponent.TranslateText("Messages.AlreadyPendingUser"), create.ErrorCode), NotificationType.Error);

                Destroy(gameObject);
                Destroy(NewAccountParent.gameObject);
            }
            else if (create.ErrorCode == ErrorCode.AccountAlreadyExists)
            {
                LogInParent.NewUser(AccountInformation.Email, AccountInformation.Password);
                NotifierHelper.Show(string.Format(LocalizationComponent.TranslateText("Messages.AccountAlreadyExists"), create.ErrorCode), NotificationType.Error);

                Destroy(gameObject);
                Destroy(NewAccountParent.gameObject);
            }
            else
            {
                NotifierHelper.Show(string.Format(LocalizationComponent.TranslateText("Messages.NewAccountFailed"), create.ErrorCode), NotificationType.Error);
                // Storing the code before Back lets the new-account form see why creation failed.
                AccountInformation.Error = create.ErrorCode;
                Back();
            }
        }

        public void Back()
        {
            // The form is notified before this popup destroys itself.
            NewAccountParent.BackFromCluf();
            Destroy(gameObject);
        }

        // Permet le scroll avec la barre de scroll latérale, soit les flèches directionnelles.
        public void Update()
        {
            // Scroll down.
            if (Input.GetButton("Down") && ScrollRect != null)
            {
                // ScrollStep 0.005 moves about 1/200 of the range per frame. Down lowers the
                // normalized position toward 0, the bottom. The clamp keeps it within 0 to 1.
                ScrollRect.verticalNormalizedPosition = Mathf.Clamp(ScrollRect.verticalNormalizedPosition - ScrollStep, 0, 1);
            }
            // Scroll up.
            if (Input.GetButton("Up") && ScrollRect != null)
            {
                ScrollRect.verticalNormalizedPosition = Mathf.Clamp(ScrollRect.verticalNormalizedPosition + ScrollStep, 0, 1);
            }
        }
    }
}
