using System;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Security;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartUpTests
    {
        // Language list → English → Yes, remote help, global alert, companion offer (No), welcome.
        private static void ToLoginForm(AppHarness app)
        {
            // On the player the choice takes longer than the first internet check.
            app.Until(() => app.Root.FirstPing && RenvetecBusiness.Instance.IsInternetActive, "the first internet check");
            app.UntilShown("English (United States)");
            app.Press(KeyCode.Return);
            app.UntilShown("Are you sure to choose this language ?");
            app.Press(KeyCode.UpArrow);
            app.Press(KeyCode.Return);
            app.UntilShown("The arrows move between the items");
            app.PressUntilShown(KeyCode.Return, "Scheduled maintenance");
            app.Press(KeyCode.Return);
            app.UntilShown("A new version of the Renvetec service is available");
            app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
            app.UntilShown("Welcome. Your media are read from your media server.");
            app.Press(KeyCode.Return);
            app.Until(() => app.Find<LogInComponent>() != null, "the login form");
        }

        [Fact]
        public void StartUpSavesTheLanguageAndEndsAtTheLicenceCheck()
        {
            using (var app = new AppHarness())
            {
                ToLoginForm(app);

                Assert.Equal("en-US", RenvetecBusiness.Instance.Configuration.LastCultureUsed);
                Assert.Contains("\"LastCultureUsed\":\"en-US\"", System.IO.File.ReadAllText(AppHarness.DataFolder + "/configuration.dat"));
                Assert.NotNull(app.Find<CheckSecurityComponent>());
                Assert.False(RenvetecBusiness.Instance.IsLicenceValid);
                Assert.Contains(AppHarness.Server.ReceivedUrls(), u => u.Contains("GlobalAlert"));
            }
        }

        [Fact]
        public void LoginWithWrongCredentialsIsRefused()
        {
            using (var app = new AppHarness())
            {
                ToLoginForm(app);
                var login = app.Find<LogInComponent>();
                login.Email.text = "someone@example.org";
                login.Password.text = "wrong";

                login.LogIn();

                app.UntilShown("Wrong e-mail or password.");
                Assert.Single(AppHarness.Server.Received("Auth"));
                Assert.False(RenvetecBusiness.Instance.IsLicenceValid);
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
                for (var i = 0; i < 100; i++) app.Device.Step(0.05f);
                app.Press(KeyCode.Escape);
                Assert.False(Application.HostQuitRequested);

                app.Press(KeyCode.Escape);
                Assert.True(Application.HostQuitRequested);
            }
        }
    }
}
