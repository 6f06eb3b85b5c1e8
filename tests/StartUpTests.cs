/*
 * Tests the first start of the app, from the language choice through the remote-help wizard, the
 * global alert and the service offer to the licence check. It then tests how licences, logins, new
 * accounts, forgotten passwords and tokens end, plus the quit prompt and hidden key sequences.
 * `ToLicenceCheck` answers whichever start-up screen is up and returns the names of the screens
 * seen, so the theories can compare that string with the screens that should be due. Setup lambdas
 * passed to `AppHarness` write the configuration or licence files before the app starts. Static
 * settings such as `Server.CloudDown` and `Resources.HostRoot` are put back in `finally` blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.PinCode;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Components.Settings;
using Assets.Scripts.Controllers.ToolTips;
using Assets.Scripts.Helpers.ScreenHelpers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartUpTests
    {
        /// <summary>
        /// This shared folder lies outside the harness data folder, so the tests that write here
        /// delete their files in `finally`.
        /// </summary>
        private const string Common = "/sdcard/Android/data/com.elvenix.global/";
        private const string Licence = Common + "deviceLicence.xml";
        private const string Config = AppHarness.DataFolder + "/configuration.dat";

        // Answers each start-up screen (English, Yes, remote help, global alert, companion offer No)
        // until the licence check opens; returns the screens seen, in order.
        private static string ToLicenceCheck(AppHarness app)
        {
            // On the player the choice takes longer than the first internet check.
            app.Until(() => app.Root.FirstPing && RenvetecBusiness.Instance.IsInternetActive, "the first internet check");
            // A list keeps the screens in the order first seen; the check before `Add` stops a
            // screen that lasts several polls from being listed twice.
            var seen = new List<string>();
            app.Until(() =>
            {
                var screen = app.Screen;
                string name;
                // On the confirm dialog, Up selects the confirming answer before the common Return
                // below.
                if (screen.Contains("Are you sure to choose this language ?")) { app.Press(KeyCode.UpArrow); name = "language"; }
                else if (screen.Contains("English (United States)")) name = "language";
                else if (app.Find<WizardComponent>() != null) name = "wizard";
                else if (app.Root.CanvasGrid.GetComponentInChildren<GlobalAlertComponent>() != null) name = "alert";
                else if (screen.Contains("A new version of the Renvetec service")) { app.Press(KeyCode.DownArrow); name = "service"; }
                else return app.Find<CheckSecurityComponent>() != null;
                if (!seen.Contains(name)) seen.Add(name);
                app.Press(KeyCode.Return);
                // Ten 0.05 s steps, 0.5 s in all, let the answered screen go away, so the next
                // poll does not press Return on it twice.
                for (var i = 0; i < 10; i++) app.Device.Step(0.05f);
                return false;
            }, "the licence check");
            // Joined with spaces; the result is an empty string when no start-up screen appeared.
            return string.Join(" ", seen);
        }

        private static void ToLoginForm(AppHarness app)
        {
            Assert.Equal("language wizard alert service", ToLicenceCheck(app));
            app.UntilShown("Welcome. Your media are read from your media server.");
            app.Press(KeyCode.Return);
            app.Until(() => app.Find<LogInComponent>() != null, "the login form");
        }

        // Types into the selected field, as the remote's keyboard does.
        private static void Type(AppHarness app, string text)
        {
            Input.HostType(text);
            app.Device.Step(0.05f);
            // Two steps follow the typing so the text is in the field before the next key.
            app.Device.Step(0.05f);
        }

        private static void Press(AppHarness app, params KeyCode[] keys)
        {
            foreach (var key in keys) app.Press(key);
        }

        // Waits for a login form other than the last one, and returns it once it has the focus.
        private static LogInComponent NextLoginForm(AppHarness app, LogInComponent last)
        {
            LogInComponent login = null;
            // Compared by instance: after a failed attempt the form that opens next is a new
            // object, and the wait lasts until it holds the focus on its e-mail field. A `null`
            // last matches any form.
            app.Until(() => (login = app.Find<LogInComponent>()) != null && login != last
                && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == login.Email.gameObject, "the login form");
            app.Device.Step(0.05f);
            return login;
        }

        // A licence document as stored, but issued for another device.
        private static void StoreOtherDevicesFile(DeviceStandIn.Device device)
        {
            Directory.CreateDirectory(Common);
            // A new user ID per call. The device ID differs from the device under test, so the app
            // must refuse this file.
            File.WriteAllText(Licence, "<DeviceLicence><UserId>" + Guid.NewGuid() + "</UserId><Email>user@example.com</Email>"
                + "<Token>T-1</Token><DeviceId>OTHER-DEVICE</DeviceId></DeviceLicence>");
        }

        [Fact]
        public void StartUpSavesTheLanguageAndEndsAtTheLicenceCheck()
        {
            using (var app = new AppHarness())
            {
                ToLoginForm(app);

                // The language answered on the first screen is kept in memory and also written to
                // the configuration file.
                Assert.Equal("en-US", RenvetecBusiness.Instance.Configuration.LastCultureUsed);
                Assert.Contains("\"LastCultureUsed\":\"en-US\"", System.IO.File.ReadAllText(AppHarness.DataFolder + "/configuration.dat"));
                Assert.NotNull(app.Find<CheckSecurityComponent>());
                Assert.False(RenvetecBusiness.Instance.IsLicenceValid);
                Assert.Contains(AppHarness.Server.ReceivedUrls(), u => u.Contains("GlobalAlert"));
            }
        }

        [Fact]
        public void TwoCancelsQuitOnlyWithinFourSeconds()
        {
            using (var app = new AppHarness())
            {
                ToLoginForm(app);

                app.Press(KeyCode.Escape);
                app.UntilShown("Do you want to leave the application?");
                // 100 steps of 0.05 s are 5 s, past the four-second window, so the second Escape
                // must not quit. The third comes at once and must quit.
                for (var i = 0; i < 100; i++) app.Device.Step(0.05f);
                app.Press(KeyCode.Escape);
                Assert.False(Application.HostQuitRequested);

                app.Press(KeyCode.Escape);
                Assert.True(Application.HostQuitRequested);
            }
        }

        [Fact]
        public void TheRemoteHelpAndTheAlertShowOnlyOnTheFirstStart()
        {
            string saved;
            using (var app = new AppHarness())
            {
                Assert.Equal("language wizard alert service", ToLicenceCheck(app));
                // The configuration after a full first start is kept, then written before a second
                // start to check what shows again.
                saved = File.ReadAllText(Config);
            }
            // The offer shows only if the first internet check has answered: with no first-start
            // screen, nothing waits for it.
            using (var app = new AppHarness(d => File.WriteAllText(Config, saved)))
                Assert.Contains(ToLicenceCheck(app), new[] { "service", "" });
        }

        // The server publishes #GlobalAlert3 and the companion service 2.0.0.
        [Theory]
        [InlineData("ZAP006", null, 2, "wizard alert service")]
        [InlineData("ZAP007", "1.9.9", 3, "wizard service")]
        [InlineData("ZAP005", "10.0.0", 0, "wizard alert")]
        [InlineData("XYZ", "2.0.0", 4, "")]
        public void StartUpScreensShowOnlyWhenDue(string remote, string service, int storedAlert, string expected)
        {
            using (var app = new AppHarness(d =>
            {
                d.RemoteModel = remote;
                // A missing package or an older one, such as 1.9.9, gets the offer; an equal or
                // newer version does not.
                if (service != null) d.Packages["com.elvenix.zappitiservice"] = service;
                Directory.CreateDirectory(AppHarness.DataFolder);
                // The stored culture means the language screen is not due. The stored alert index
                // decides whether the alert shows: 2 is below the published 3, so it shows; 3 and
                // 4 are not below, so it does not.
                File.WriteAllText(Config, "{\"Configuration\":{\"LastCultureUsed\":\"en-US\",\"LastGlobalAlertIndex\":" + storedAlert + "}}");
            }))
            {
                Assert.Equal(expected, ToLicenceCheck(app));
                // The saved index becomes the published 3 unless a higher one was stored: 2 gives
                // 3, 4 stays 4.
                Assert.Contains("\"LastGlobalAlertIndex\":" + Math.Max(3, storedAlert), File.ReadAllText(Config));
            }
        }

        [Fact]
        public void AnAlertWhoseViewFailsToLoadIsSkipped()
        {
            var resources = Resources.HostRoot;
            // The whole resource tree is copied, then the alert's prefab is deleted from the copy
            // only, so the original resources are untouched.
            var folder = Path.Combine(Path.GetTempPath(), "no-alert-view");
            foreach (var file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(folder, Path.GetRelativePath(resources, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
            File.Delete(Path.Combine(folder, "ContextualViews/PopupWindows/GlobalAlertView.prefab"));
            try
            {
                // Set inside `try`, so the `finally` puts back the original root and deletes the
                // copy even when the test fails.
                Resources.HostRoot = folder;
                using (var app = new AppHarness())
                    Assert.Equal("language wizard service", ToLicenceCheck(app));
            }
            finally { Resources.HostRoot = resources; Directory.Delete(folder, true); }
        }

        [Fact]
        public void HiddenKeySequencesAct()
        {
            var output = Common + "directOutputConfiguration.xml";
            using (var app = new AppHarness(d =>
            {
                // The TV system and the stored output file start from the same value, so a change
                // by the second sequence is visible.
                d.TvSystem = 16;
                Directory.CreateDirectory(Common);
                File.WriteAllText(output, "<DirectOutputConfiguration><ForceResolutionValue>16</ForceResolutionValue></DirectOutputConfiguration>");
            }))
            try
            {
                ToLicenceCheck(app);
                // F6 then 1, 0, 8, 0 on the number row turns on verbose mode without touching the
                // TV system.
                foreach (var key in new[] { KeyCode.F6, KeyCode.Alpha1, KeyCode.Alpha0, KeyCode.Alpha8, KeyCode.Alpha0 })
                    app.Press(key);
                app.UntilShown("DirectOutput Verbose mode activated");
                Assert.True(DirectOutputHelper.VerboseMode);
                Assert.Equal(16, app.Device.TvSystem);

                // F6 then keypad 1, 2, 3 sets the TV system to 0 and also writes 0 into the output
                // file.
                foreach (var key in new[] { KeyCode.F6, KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3 })
                    app.Press(key);
                Assert.Equal(0, app.Device.TvSystemsSet.Last());
                Assert.Contains("<ForceResolutionValue>0</ForceResolutionValue>", File.ReadAllText(output));
            }
            finally { File.Delete(output); }
        }

        [Theory]
        [InlineData(true, false, "The request timed out: no internet connection.")]
        [InlineData(true, true, "The licence of this player is not valid.")]
        [InlineData(false, true, "The licence of this player is not valid.")]
        public void WithoutTheCloudOrWithAFileIssuedElsewhereTheLicenceIsRefused(bool cloudDown, bool stored, string message)
        {
            // The `try` is the body of the `using`, so the `finally` runs before the app is
            // disposed.
            using (var app = new AppHarness(d => { if (stored) StoreOtherDevicesFile(d); }))
            try
            {
                AppHarness.Server.CloudDown = cloudDown;
                ToLicenceCheck(app);
                app.UntilShown(message);
                // No GetDeviceLicence request is recorded with the cloud down, and exactly one
                // with it up. A file issued to another device is refused either way.
                Assert.Equal(cloudDown ? 0 : 1, AppHarness.Server.Received("GetDeviceLicence").Count);
                Assert.False(RenvetecBusiness.Instance.IsLicenceValid);
            }
            finally { AppHarness.Server.CloudDown = false; File.Delete(Licence); }
        }

        // The login form's keys: the e-mail field is selected; Down leads to the password, then to
        // the buttons Log in, Create an account, Forgot password and Back.
        [Theory]
        [InlineData("", "", false, 1, "The connection failed.")]
        [InlineData("someone@example.org", "wrong", false, 1, "Wrong e-mail or password.")]
        [InlineData("user@example.com", "secret", true, 1, "The cloud cannot be reached. Please try again later.")]
        [InlineData("three-tries@example.org", "wrong", false, 3, "Too many wrong codes. Please try again later.")]
        [InlineData("user@example.com", "secret", false, 1, "Your token has been issued.")]
        public void EachLoginEndsInItsOwnMessage(string email, string password, bool cloudDown, int tries, string message)
        {
            using (var app = new AppHarness())
            try
            {
                ToLoginForm(app);
                AppHarness.Server.CloudDown = cloudDown;
                LogInComponent login = null;
                // The first pass types both fields and moves Down to Log in. Later forms keep the
                // text, so two Downs reach the same button.
                for (var i = 0; i < tries; i++)
                {
                    login = NextLoginForm(app, login);
                    // A new form keeps what was typed in the last one.
                    if (i == 0) { Type(app, email); app.Press(KeyCode.DownArrow); Type(app, password); app.Press(KeyCode.DownArrow); }
                    else Press(app, KeyCode.DownArrow, KeyCode.DownArrow);
                    // Checked on every pass, so a new form that lost the e-mail fails here.
                    Assert.Equal(email, login.Email.text);
                    app.Press(KeyCode.Return);
                }

                app.UntilShown(message);
                // An empty e-mail sends no Auth request. Otherwise each try sends one, so three
                // tries give three requests before the lockout message.
                Assert.Equal(email.Length == 0 ? 0 : tries, AppHarness.Server.Received("Auth").Count);
                Assert.False(RenvetecBusiness.Instance.IsLicenceValid);
                // Even the case that ends with the token issued leaves the licence invalid and
                // writes no licence file.
                Assert.False(File.Exists(Licence));
            }
            finally { AppHarness.Server.CloudDown = false; }
        }

        [Theory]
        [InlineData("123456", "Your player is validated.", "Your token has been issued.")]
        [InlineData("000000", "The code is not valid.", "The code is not valid.")]
        public void ANewAccountMadeThroughTheAgreementAsksItsValidationCode(string code, string notice, string end)
        {
            using (var app = new AppHarness())
            {
                ToLoginForm(app);
                NextLoginForm(app, null);
                // Three Downs from the e-mail field pass the password and Log in to reach Create
                // an account.
                Press(app, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
                app.UntilShown("First name");
                Assert.DoesNotContain("Forgot password", app.Screen);
                // A new random e-mail on each run.
                var email = Guid.NewGuid().ToString("N") + "@example.org";
                Type(app, email);
                app.Press(KeyCode.DownArrow);
                Type(app, "pass");
                // Three Downs after the password reach the button that opens the agreement.
                Press(app, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
                app.UntilShown("Licence agreement");
                Assert.DoesNotContain("First name", app.Screen);
                // Escape goes back to the form, on the button it left.
                app.Press(KeyCode.Escape);
                app.UntilShown("First name");
                Assert.DoesNotContain("Licence agreement", app.Screen);
                // The focus is back on the button that opened the agreement, so Return opens it
                // again.
                app.Press(KeyCode.Return);
                app.UntilShown("Licence agreement");
                app.Press(KeyCode.Return);

                app.UntilShown("Your account has been created.");
                app.Until(() => app.Find<SimpleFlexiblePinCodeComponent>() != null, "the validation code");
                // The newline submits the code, like Return.
                Type(app, code + "\n");
                app.UntilShown(notice);
                app.UntilShown(end);
                Assert.Contains(email, AppHarness.Server.Received("CreateAccount").Single());
                // A right or a wrong code sends one validation request either way, and the licence
                // stays invalid in both.
                Assert.Single(AppHarness.Server.Received("ValidationCode"));
                Assert.False(RenvetecBusiness.Instance.IsLicenceValid);
            }
        }

        [Fact]
        public void AForgottenPasswordIsSentToTheSupport()
        {
            using (var app = new AppHarness())
            {
                ToLoginForm(app);
                var login = NextLoginForm(app, null);
                // Four Downs from the e-mail field reach Forgot password.
                Press(app, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
                app.UntilShown("An e-mail will be sent to the support");
                Assert.DoesNotContain("Create an account", app.Screen);
                app.Press(KeyCode.Return);

                app.UntilShown("The e-mail has been sent to the support.");
                app.UntilShown("Create an account");
                Assert.Single(AppHarness.Server.Received("ContactSupport"));
                // Once sent, the login form comes back with the focus on the button named
                // `RemovePasswordButton`.
                Assert.Equal("RemovePasswordButton", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
                Assert.False(RenvetecBusiness.Instance.IsLicenceValid);
            }
        }

        [Theory]
        [InlineData("IN-USE-TOKEN", "This token is already in use.")]
        [InlineData("OTHER-DEVICE-TOKEN", "This licence is already linked to another device.")]
        [InlineData("NO-SUCH-TOKEN", "This token does not exist.")]
        public void ATokenIsRefusedWithItsReason(string token, string message)
        {
            // A licence file issued to another device exists before the start, so the check
            // refuses it and then offers to activate a token.
            using (var app = new AppHarness(StoreOtherDevicesFile))
            try
            {
                ToLicenceCheck(app);
                app.UntilShown("The licence of this player is not valid.");
                // Return is pressed until the activation screen is up, which shows the account
                // read from the stored file.
                app.PressUntilShown(KeyCode.Return, "Activating the token...");
                app.UntilShown("Account: user@example.com");
                Type(app, token);
                // Down moves from the token field to its button; the reason shown depends on the
                // token sent.
                Press(app, KeyCode.DownArrow, KeyCode.Return);

                app.UntilShown(message);
                // Exactly one activation request is sent, and it carries the typed token.
                Assert.Contains(token, AppHarness.Server.Received("ActivateToken").Single());
                Assert.False(RenvetecBusiness.Instance.IsLicenceValid);
            }
            finally { File.Delete(Licence); }
        }
    }
}
