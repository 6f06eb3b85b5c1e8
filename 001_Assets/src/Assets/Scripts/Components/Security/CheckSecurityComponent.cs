/*
 * Decides at start-up whether the app may run: on a device it tests whether the cloud can be
 * reached, gathers credentials from the saved licence file, a saved auth key or the device user's
 * account, then fetches and saves the device licence before calling OnValidLicence and destroying
 * its own GameObject. Each step is a coroutine that, on failure, opens a popup whose buttons
 * restart an earlier step: retry the check, log in again, or enter a token. The flow therefore
 * loops through login, validation code, token activation and licence download until the licence is
 * valid. Email, Password, AuthKey and Token carry state between these steps, and a Cancel on the
 * login view needs two presses within four seconds to quit.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.PinCode;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.Settings;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.Popups;
using JsonFx.Json;
using Ude;
using UnityEngine;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Components.Security
{
    /// <summary>
    /// Component use to check security file
    /// </summary>
    public class CheckSecurityComponent : MonoBehaviour
    {
        /// <summary>
        /// User email
        /// </summary>
        private string Email { get; set; }

        /// <summary>
        /// User password
        /// </summary>
        private string Password { get; set; }

        /// <summary>
        /// User auth key
        /// </summary>
        private Guid AuthKey { get; set; }

        /// <summary>
        /// Token
        /// </summary>
        private string Token { get; set; }

        /// <summary>
        /// Call back call when licence is active
        /// </summary>
        public Action OnValidLicence { get; set; }

        // Cancel twice to close the app
        private bool _firstCancel;
        // 4 secondes
        private float _lifetime = 4;

        /// <summary>
        /// Set only after the first-start information popup has been shown and closed, so later
        /// returns to the login path skip it.
        /// </summary>
        private bool _showInformationPopupDone;

        /// <summary>
        /// Maps activation error codes to localization keys for the feedback popup body. Codes not
        /// listed fall back to the Failed entry, and TokenCannotBeUsed shares the already-in-use
        /// text.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<ErrorCode, string> _activateTokenMsgDictionary = new System.Collections.Generic.Dictionary<ErrorCode, string>
        {
            {ErrorCode.None,                                                "ActivateToken.None"},
            {ErrorCode.BadCredentials,                                      "ActivateToken.BadCredentials"},
            {ErrorCode.TokenAlreadyInUse,                                   "ActivateToken.AlreadyInUse"},
            {ErrorCode.TooMuchTry,                                          "ActivateToken.TooMuchTry"},
            {ErrorCode.TokenNotFound,                                       "ActivateToken.NotFound"},
            {ErrorCode.LicenceAlreadyLinkedToAnotherDevice,                 "ActivateToken.AlreadyLinkedToAnotherDevice"},
            {ErrorCode.Failed,                                              "ActivateToken.Failed"},
            {ErrorCode.TokenCannotBeUsed,                                   "ActivateToken.AlreadyInUse"}
        };


        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
        {
            // In the editor no check is made: OnValidLicence is read right here, so it must be
            // assigned before Start runs for the editor path to reach it.
            if (ApplicationHelper.IsRunningInEditor)
            {
                // Skip check in editor
                if (OnValidLicence != null)
                    OnValidLicence();

                // Destroying the GameObject also stops every coroutine this component has started.
                Destroy(gameObject);
            }
            else
            {
                StartCheckSecurityFile();

            }
        }

        /// <summary>
        /// Entry point of the whole check. It is also the Retry action of the no-internet and
        /// no-cloud popups, so a retry always restarts from the reachability test.
        /// </summary>
        private void StartCheckSecurityFile()
        {

            StartCoroutine(StartCheckSecurityFileCoroutine());
        }

        private IEnumerator StartCheckSecurityFileCoroutine()
        {
            IsAliveResult res = null;
            // IsAlive reports through a callback; if nothing is reported, res stays null and is
            // handled like an error code.
            yield return StartCoroutine(RenvetecCloudClient.IsAlive(result => res = result));

            // When the cloud can't be reached, a saved licence file is still checked offline;
            // without one the user can only retry.
            if (res == null || res.ErrorCode != ErrorCode.None)
            {
                // Show no internet pop-up
                if (RenvetecBusiness.Instance.DeviceLicenceFile == null)
                {
                    ShowNoInternetFeedback();
                }
                else
                {
                    CheckSecurityFile();
                }
            }
            else
            {
                // Launch authentification sequence
                if (AuthKey == Guid.Empty)
                {
                    // This block only runs while AuthKey is empty, so a key obtained by an earlier
                    // login survives a retry. Credentials come first from the saved licence file,
                    // then from a saved auth key, and in both cases the key's string form is used
                    // as the password.
                    if (RenvetecBusiness.Instance.DeviceLicenceFile != null)
                    {
                        AuthKey = RenvetecBusiness.Instance.DeviceLicenceFile.UserId;
                        Email = RenvetecBusiness.Instance.DeviceLicenceFile.Email;
                        // If the licence file holds an empty user id, the password is left empty
                        // rather than becoming a string of zeros.
                        Password = AuthKey != Guid.Empty ? AuthKey.ToString() : string.Empty;
                        Token = RenvetecBusiness.Instance.DeviceLicenceFile.Token;
                    }
                    else if (RenvetecBusiness.Instance.AuthKey != Guid.Empty)
                    {
                        AuthKey = RenvetecBusiness.Instance.AuthKey;
                        Email = null;
                        Password = AuthKey != Guid.Empty ? AuthKey.ToString() : string.Empty;
                        Token = null;
                    }

                    // No email from either source falls back to the device account's address. This
                    // includes the auth-key branch, which clears Email, and the password is then
                    // emptied, so a later TestAuth reopens the login view instead of calling the
                    // cloud.
                    if (string.IsNullOrEmpty(Email))
                    {
                        // Get email address of base user
                        var bridge = new AndroidBridge();
                        Email = bridge.GetCurrentAndroidDeviceUserEmail();
                        Password = string.Empty;
                    }
                }

                // Either an auth key or a stored token is enough to request the licence directly;
                // with neither, the one-time information popup is shown and the login view opens
                // once it is closed.
                if (AuthKey != Guid.Empty || !string.IsNullOrEmpty(Token))
                {
                    yield return StartCoroutine(GetLicenceFromCloudCoroutine());
                }
                else
                {
                    yield return StartCoroutine(ShowInformationPopup());
                    ShowLogInPopup();
                }
            }
        }

        /// <summary>
        /// Check the current security file
        /// </summary>
        private void CheckSecurityFile()
        {
            // Validity is judged by the business layer on the saved licence. On success control
            // passes to the caller and this component removes itself.
            if (RenvetecBusiness.Instance.IsLicenceValid)
            {
                if (OnValidLicence != null)
                    OnValidLicence();

                Destroy(gameObject);
            }
            else
            {
                // A saved licence without a token leads to the token prompt. Any other invalid
                // state shows the invalid-licence popup, whose Retry also opens the token prompt.
                if (RenvetecBusiness.Instance.DeviceLicenceFile != null && string.IsNullOrEmpty(RenvetecBusiness.Instance.DeviceLicenceFile.Token))
                {
                    // HOOK to ask token again
                    AskTokenView();
                }
                else
                {
                    ShowInvalidSecurityFileFeedback();
                }
            }
        }

        /// <summary>
        /// Counts the exit window down, frame by frame, after the first Cancel.
        /// </summary>
        private void Update()
        {
            // Counts down from the start and stops at or just below zero; CheckExit sets it back
            // to 4 seconds on each first press.
            if (_lifetime > 0)
                _lifetime -= Time.deltaTime;
        }

        /// <summary>
        /// Check user want exit
        /// </summary>
        private void CheckExit()
        {
            // Example: a cancel at 10 s arms the exit and resets the window to 4 s. Another cancel
            // at 12 s quits, while one at 15 s finds the window expired, clears the arm and only
            // shows the warning again.
            if (_lifetime <= 0)
            {
                if (_firstCancel)
                    _firstCancel = false;
            }

            if (_firstCancel)
            {
                Application.Quit();
            }
            else
            {
                _firstCancel = true;
                NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ExitAppli"), NotificationType.Error);
                _lifetime = 4;
            }
        }

        /// <summary>
        /// Show the LogIn popup
        /// </summary>
        private void ShowLogInPopup()
        {
            // Nothing waits for this view, so no result callback is passed.
            StartCoroutine(ShowLogInPopupCoroutine(null));
        }

        /// <summary>
        /// Opens the login popup and wires it. Cancelling goes to CheckExit, known credentials are
        /// prefilled, and pressing login stores what was typed and runs TestAuth. When onResult is
        /// given it receives the view, so callers can put an error message on it.
        /// </summary>
        private IEnumerator ShowLogInPopupCoroutine(Action<LogInComponent> onResult)
        {
            LogInComponent logInComponent = null;

            // Show log in popup
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<LogInComponent>("ContextualViews/Account/LogInPopup", RootController.Instance.Canvas.gameObject, result => logInComponent = result));

            // If the asset can't be loaded there is no view, and onResult is never called, so
            // callers keep their null.
            if (logInComponent == null)
                yield break;

            var view = logInComponent.gameObject.GetComponent<ViewComponent>();
            // Keeps the login view on screen after a cancel; the cancel only reaches the
            // double-press exit check.
            view.DestroyOnCancel = false;
            // A fresh event replaces any cancel listeners the prefab already had.
            view.OnCancel = new UnityEngine.Events.UnityEvent();
            view.OnCancel.AddListener(CheckExit);

            if (Email != null)
            {
                logInComponent.Email.text = Email;
            }

            if (Password != null)
            {
                logInComponent.Password.text = Password;
            }

            logInComponent.OnLogin.AddListener(() =>
            {
                // Credentials are read at the moment of login, replacing the prefilled values.
                Email = logInComponent.Email.text;
                Password = logInComponent.Password.text;
                StartCoroutine(TestAuth());
            });

            if (onResult != null)
            {
                onResult(logInComponent);
            }
        }

        /// <summary>
        /// Test user auth
        /// </summary>
        private IEnumerator TestAuth()
        {
            // Empty email or password never reaches the cloud. A new login view opens with an
            // invalid-parameters message, as it does in each failure path below, rather than
            // reusing the earlier view.
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                LogInComponent logIn = null;

                yield return ShowLogInPopupCoroutine((logInComponent) => logIn = logInComponent);

                if (logIn != null)
                {
                    logIn.SetErrorMessage(ErrorCode.InvalidParameters);
                }

                yield break;
            }

            // Test auth            
            AuthResult auth = null;
            // auth stays null when no response arrives, which is treated as a connection problem
            // rather than bad credentials.
            yield return StartCoroutine(RenvetecCloudClient.Auth(Email, Password, (result) => auth = result));

            if (auth == null)
            {
                // no Internet
                var type = TimeoutTypes.NoInternet;
                // CheckConnection may replace the default NoInternet type with another timeout
                // type, and that type is what the new login view shows.
                yield return StartCoroutine(RenvetecBusiness.Instance.CheckConnection((result) => type = result));

                LogInComponent logIn = null;
                yield return ShowLogInPopupCoroutine((logInComponent) => logIn = logInComponent);

                if (logIn != null)
                {
                    logIn.SetErrorMessage(type);
                }

                yield break;
            }

            if (auth.ErrorCode == ErrorCode.None)
            {
                // Log in success
                AuthKey = auth.Key;

                // Get licence
                yield return StartCoroutine(GetLicenceFromCloudCoroutine());
            }
            else if (auth.ErrorCode == ErrorCode.ValidationCodeRequired)
            {
                // Validation code required
                SimpleFlexiblePinCodeComponent pin = null;
                // This popup's loading coroutine is started on the root controller rather than on
                // this component.
                yield return RootController.Instance.StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexiblePinCodeComponent>("ContextualViews/PopupWindows/SimpleFlexiblePinCodeView", RootController.Instance.Canvas.gameObject, result => pin = result));

                if (pin == null)
                {
                    // Error during pop-up opening
                    yield break;
                }
                // Both ways of leaving the pin view return to login. Submitting a code sends it
                // with the current email and closes the pin view.
                pin.Init(new[] {
                        new SimpleFlexibleAnswerModel(){ AnswerValue = "Button.Cancel", DestroyOnSelect = true, OnSelected = () => ShowLogInPopup()},
                    }, "ValidationCode.Title", "ValidationCode.Disclaimer", new UnityEngine.Events.UnityAction(() =>
                    {
                        ShowLogInPopup();
                        pin.DestroyThis();
                    }), new UnityEngine.Events.UnityAction<string>(code =>
                    {
                        SendValidationCode(Email, Password, code);
                        pin.DestroyThis();
                    }));
            }
            else if (auth.ErrorCode == ErrorCode.TooMuchTry)
            {
                // Waits until the notice is closed before offering the login view again.
                yield return ShowTooManyAttemptsPopup();
                ShowLogInPopup();
            }
            else
            {
                // Error during authentification
                LogInComponent logIn = null;
                // Any other auth error code is shown on a fresh login view.
                yield return ShowLogInPopupCoroutine((logInComponent) => logIn = logInComponent);

                if (logIn != null)
                {
                    logIn.SetErrorMessage(auth.ErrorCode);
                }
            }
        }

        /// <summary>
        /// Send validation code provided by the user
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <param name="code"></param>
        private void SendValidationCode(string email, string password, string code)
        {
            StartCoroutine(SendValidationCodeCoroutine(email, password, code));
        }

        private IEnumerator SendValidationCodeCoroutine(string email, string password, string code)
        {
            // Starts as Failed so that, if the callback never fires, the flow lands in the failure
            // branch; a null result is handled there too.
            var result = new ValidationCodeResult { ErrorCode = ErrorCode.Failed };

            yield return StartCoroutine(RenvetecCloudClient.ValidationCode(email, code, k => result = k));

            // On success, the stored email and password are tried again, which now goes on to the
            // licence request if the auth call returns no error.
            if (result != null && result.ErrorCode == ErrorCode.None)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("ValidationCode.Success"), NotificationType.Information);
                yield return TestAuth();
            }
            else if (result != null && result.ErrorCode == ErrorCode.TooMuchTry)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("ValidationCode.TooMuchTry"), NotificationType.Error);
                yield return ShowTooManyAttemptsPopup();
                ShowLogInPopup();
            }
            else
            {
                // Error during authentification, back to previous view
                NotifierHelper.Show(LocalizationComponent.TranslateText("ValidationCode.Failed"), NotificationType.Error);
                ShowLogInPopup();
            }
        }

        /// <summary>
        /// Show too many attempts popup
        /// </summary>
        private IEnumerator ShowTooManyAttemptsPopup()
        {
            // Show too many attempts popup
            SimpleFlexibleQuestionPopupComponent blockedPopup = null;
            // The loading coroutine is started on the AuthSequence singleton, so it belongs to
            // that object rather than this one.
            yield return AuthSequence.Instance.StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", RootController.Instance.Canvas.gameObject, (k) => blockedPopup = k));

            if (blockedPopup == null)
                yield break;

            blockedPopup.Init(new[] {
                new SimpleFlexibleAnswerModel(){AnswerValue = "Button.Ok", DefaultSelected = true, DestroyOnSelect = true},
            }, "ValidationCode.Title", "ValidationCode.TooManyAttemptDisclaimer", () =>
            {
                blockedPopup.DestroyThis();
            });

            // Waits for the popup to close so callers can show login only afterwards.
            yield return blockedPopup.WaitForClose();
        }

        /// <summary>
        /// Get device licence from cloud
        /// </summary>
        private IEnumerator GetLicenceFromCloudCoroutine()
        {
            // Test device
            var deviceId = RenvetecBusiness.GetDeviceId();
            DeviceLicenceResult result = null;
            // Sends whatever key and token are held at that moment; either may be empty or null,
            // depending on which branch gathered them.
            yield return StartCoroutine(RenvetecCloudClient.GetDeviceLicence(AuthKey, deviceId, Token, k => result = k));

            // Failure without a saved licence: no response shows the no-cloud popup, while an
            // error code shows the token-issue popup, whose Retry goes back to login. With a saved
            // licence, that licence is rechecked instead.
            if (result == null || result.ErrorCode != ErrorCode.None)
            {
                if (RenvetecBusiness.Instance.DeviceLicenceFile == null)
                {
                    if (result == null)
                    {
                        ShowNoCloudFeedback();
                    }
                    else
                    {
                        ShowTokenIssuedFeedback();
                    }
                }
                else
                {
                    // The saved licence may still be valid even though the cloud request failed.
                    CheckSecurityFile();
                }
            }
            else
            {
                // Save licence
                RenvetecBusiness.Instance.SaveDeviceLicence(result.Licence);

                // Licence valid?
                CheckSecurityFile();
            }
        }

        /// <summary>
        /// Ask token view
        /// </summary>
        private void AskTokenView()
        {
            StartCoroutine(ShowAskTokenView());
        }

        /// <summary>
        /// Show ask token view
        /// </summary>
        private IEnumerator ShowAskTokenView()
        {
            AddTokenComponent tokenComponent = null;
            // The token view is loaded like the other popups; a load failure simply ends the
            // coroutine.
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<AddTokenComponent>("ContextualViews/PopupWindows/AddTokenView", RootController.Instance.Canvas.gameObject, k => tokenComponent = k));

            if (tokenComponent == null)
                yield break;

            tokenComponent.SetTitle("AuthView.NewToken");
            // The current email is passed to the token view, which may be the device account's
            // address.
            tokenComponent.SetMailTarget(Email);

            // Cancelling the token prompt, or choosing to change account, returns to the login
            // view.
            tokenComponent.GetComponent<ViewComponent>().OnCancel.AddListener(() => ShowLogInPopup());

            tokenComponent.OnSubmitEvent += () =>
            {
                // The typed token replaces any stored one before activation, so the licence
                // request below sends it.
                Token = tokenComponent.TokenInput.text;
                ActivateTokenRequest();
            };

            tokenComponent.OnChangeAccountEvent += ShowLogInPopup;
        }

        /// <summary>
        /// Activate token
        /// </summary>
        private void ActivateTokenRequest()
        {
            StartCoroutine(ActivateTokenRequestCoroutine());
        }

        /// <summary>
        /// Activate token again
        /// </summary>
        private IEnumerator ActivateTokenRequestCoroutine()
        {
            // Test device
            var deviceId = RenvetecBusiness.GetDeviceId();
            ErrorCodeResult errorCodeToken = null;

            // Activation uses the current AuthKey and the new token for this device.
            yield return StartCoroutine(RenvetecCloudClient.ActivateToken(AuthKey, Token, deviceId, k => errorCodeToken = k));

            // No response counts as a generic activation failure.
            if (errorCodeToken == null)
            {
                ShowActivateTokenFeedBack(ErrorCode.Failed);
                yield break;
            }

            // TokenAlreadyActivated is accepted like None, and in both cases the licence is
            // fetched, saved and checked again.
            if (errorCodeToken.ErrorCode != ErrorCode.None && errorCodeToken.ErrorCode != ErrorCode.TokenAlreadyActivated)
            {
                ShowActivateTokenFeedBack(errorCodeToken.ErrorCode);
                yield break;
            }

            yield return StartCoroutine(GetLicenceFromCloudCoroutine());
        }

        /// <summary>
        /// Show activate token feedback
        /// </summary>
        private void ShowActivateTokenFeedBack(ErrorCode errorCode)
        {
            StartCoroutine(ShowActivateTokenFeedBackCoroutine(errorCode));
        }

        private IEnumerator ShowActivateTokenFeedBackCoroutine(ErrorCode errorCode)
        {
            // Example: InvalidParameters is not in the map, so the body key becomes the Failed
            // entry; TooMuchTry maps to its own text.
            var body = _activateTokenMsgDictionary.ContainsKey(errorCode) ? _activateTokenMsgDictionary[errorCode] : _activateTokenMsgDictionary[ErrorCode.Failed];

            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", RootController.Instance.Canvas.gameObject, (SimpleFlexibleQuestionPopupComponent result) => confirmPop = result));

            if (confirmPop == null)
                yield break;

            // Retry reopens the token prompt and Cancel returns to the login view.
            confirmPop.Init(new[] {
                    new SimpleFlexibleAnswerModel() {AnswerValue = "Button.Retry", DefaultSelected = true, DestroyOnSelect = true, OnSelected = AskTokenView},
                    new SimpleFlexibleAnswerModel() { AnswerValue = "Button.Cancel", DestroyOnSelect = true, OnSelected = ShowLogInPopup }
                }, "ActivateToken.Title", body);
        }

        /// <summary>
        /// Show invalid security file feedback
        /// </summary>
        private void ShowInvalidSecurityFileFeedback()
        {
            StartCoroutine(ShowInvalidSecurityFileFeedbackCoroutine());
        }

        private IEnumerator ShowInvalidSecurityFileFeedbackCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", RootController.Instance.Canvas.gameObject, (SimpleFlexibleQuestionPopupComponent result) => confirmPop = result));

            if (confirmPop == null)
                yield break;

            // Retry here opens the token prompt, not the reachability check.
            confirmPop.Init(new[] {
                    new SimpleFlexibleAnswerModel() {AnswerValue = "Button.Retry", DefaultSelected = true, DestroyOnSelect = true, OnSelected = AskTokenView},
                }, "Messages.InvalidDeviceLicenceTitle", "Messages.InvalidDeviceLicence");
        }

        /// <summary>
        /// Show default information popup
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowInformationPopup()
        {
            // Returns at once once the popup has been closed before.
            if (_showInformationPopupDone)
                yield break;

            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", RootController.Instance.Canvas.gameObject, (SimpleFlexibleQuestionPopupComponent result) => confirmPop = result));

            if (confirmPop == null)
                yield break;

            confirmPop.Init(new[] {
                    new SimpleFlexibleAnswerModel() {AnswerValue = "Button.Ok", DefaultSelected = true, DestroyOnSelect = true},
                }, "Messages.FirstStartTitle", "Messages.FirstStartBody");

            // The flag is set only after a shown popup has closed, so a failed asset load lets the
            // popup appear on a later attempt.
            yield return StartCoroutine(confirmPop.WaitForClose());

            _showInformationPopupDone = true;
        }

        /// <summary>
        /// Show no Internet feedback
        /// </summary>
        private void ShowNoInternetFeedback()
        {
            StartCoroutine(ShowNoInternetFeedbackCoroutine());
        }

        private IEnumerator ShowNoInternetFeedbackCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", RootController.Instance.Canvas.gameObject, (SimpleFlexibleQuestionPopupComponent result) => confirmPop = result));

            if (confirmPop == null)
                yield break;

            // Retry reruns the whole check from the reachability test.
            confirmPop.Init(new[] {
                    new SimpleFlexibleAnswerModel() {AnswerValue = "Button.Retry", DefaultSelected = true, DestroyOnSelect = true, OnSelected = StartCheckSecurityFile},
                }, "Messages.NoInternet", "Messages.TimeoutNoInternet");
        }

        /// <summary>
        /// Show no Cloud feedback
        /// </summary>
        private void ShowNoCloudFeedback()
        {
            StartCoroutine(ShowNoCloudFeedbackCoroutine());
        }

        private IEnumerator ShowNoCloudFeedbackCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", RootController.Instance.Canvas.gameObject, (SimpleFlexibleQuestionPopupComponent result) => confirmPop = result));

            if (confirmPop == null)
                yield break;

            // The cloud gave no licence response; Retry reruns the whole check.
            confirmPop.Init(new[] {
                    new SimpleFlexibleAnswerModel() {AnswerValue = "Button.Retry", DefaultSelected = true, DestroyOnSelect = true, OnSelected = StartCheckSecurityFile},
                }, "Messages.NoCloud", "Messages.TimeoutCloud");
        }

        /// <summary>
        /// Show token issued feedback
        /// </summary>
        private void ShowTokenIssuedFeedback()
        {
            StartCoroutine(ShowTokenIssuedFeedbackCoroutine());
        }

        private IEnumerator ShowTokenIssuedFeedbackCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", RootController.Instance.Canvas.gameObject, (SimpleFlexibleQuestionPopupComponent result) => confirmPop = result));

            if (confirmPop == null)
                yield break;

            // Retry returns to login, where other credentials can be entered.
            confirmPop.Init(new[] {
                    new SimpleFlexibleAnswerModel() {AnswerValue = "Button.Retry", DefaultSelected = true, DestroyOnSelect = true, OnSelected = ShowLogInPopup},
                }, "Messages.TokenIssuedTitle", "Messages.TokenIssued");
        }
    }
}
