using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Globalization;
using Assets.Prefabs.UI.Buttons;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Components.TriggerSelectable;
using Assets.Scripts.Components.VirtualRemote;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.Animation;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.Buttons;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ApiUiTests
    {
        private static readonly Guid LongRoad = new Guid("30000000-0000-0000-0000-000000000001");

        // Signed in as a previous session would have left the configuration.
        private static void SignIn()
        {
            var configuration = RenvetecBusiness.Instance.Configuration;
            configuration.AuthKey = Guid.NewGuid();
            configuration.Ip = "127.0.0.1";
            configuration.Port = AppHarness.Server.MediaServerPort;
            configuration.LastCollectionUsed = "Movies";
        }

        private static T Post<T>(AppHarness app, string function, object request)
        {
            // The application starts its server at its first frame.
            app.Device.Step(0.05f);
            using (var client = new HttpClient())
            {
                var posted = client.PostAsync("http://127.0.0.1:8990/" + function, new StringContent(JsonWriter.Serialize(request)));
                app.Until(() => posted.IsCompleted, function + " answered");
                return JsonReader.Deserialize<T>(posted.Result.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void StartVideoOverHttpPlaysOnlyWithTheRightKey()
        {
            var file = Path.Combine(Path.GetTempPath(), "api-long-road.mkv");
            File.WriteAllText(file, "video");
            using (var app = new AppHarness())
            {
                SignIn();
                var request = new StartVideoExRequest { ApiKey = Guid.NewGuid(), MediaId = LongRoad, DatabasePath = file };

                Assert.Equal(ErrorCode.BadApiKey, Post<StartVideoExResult>(app, "StartVideo", request).ErrorCode);
                Assert.Empty(app.Device.VideosPlayed);

                request.ApiKey = Guid.Empty;
                Assert.Equal(ErrorCode.None, Post<StartVideoExResult>(app, "StartVideo", request).ErrorCode);
                Assert.Equal(file, app.Device.VideosPlayed.Single().Path);
            }
        }

        [Theory]
        [InlineData("00000000-0000-0000-0000-000000000000", true, ErrorCode.None)]
        [InlineData("00000000-0000-0000-0000-000000000001", true, ErrorCode.BadApiKey)]
        [InlineData("00000000-0000-0000-0000-000000000000", false, ErrorCode.NotLogged)]
        public void EveryRequestButSwaggerChecksTheKeyThenTheSignIn(string apiKey, bool signedIn, ErrorCode expected)
        {
            using (var app = new AppHarness())
            {
                if (signedIn) SignIn();

                var details = Post<ConnectionDetailsResult>(app, "ConnectionDetails", new ConnectionDetailsRequest { ApiKey = new Guid(apiKey) });
                var media = Post<MediaResult>(app, "Media", new MediaRequest { ApiKey = new Guid(apiKey), Id = LongRoad });

                Assert.Equal(expected, details.ErrorCode);
                Assert.Equal(expected, media.ErrorCode);
                Assert.Equal(expected == ErrorCode.None ? "The Long Road" : null, media.Media == null ? null : media.Media.Title);
                Assert.Equal(expected == ErrorCode.None ? "127.0.0.1" : null, details.ServerIp);
                Assert.Contains("Get user's login details", Post<object>(app, "Swagger", new SwaggerRequest()).ToString());
            }
        }
            // A player that already chose its language, saw the help and the alert, and has the
        // companion: the start goes straight to the licence check, after which Update runs.
        private static AppHarness Ready()
        {
            var app = new AppHarness(device =>
            {
                device.Packages["com.elvenix.zappitiservice"] = "99.0.0";
                var configuration = RenvetecBusiness.Instance.Configuration;
                configuration.LastCultureUsed = "en-US";
                configuration.LastGlobalAlertIndex = int.MaxValue;
                configuration.UpdateSequenceState("RemoteHelpers", true);
            });
            app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
            app.Device.Step(0.05f);
            return app;
        }

        private static T Add<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child.AddComponent<T>();
        }

        [Fact]
        public void SharedUiServicesWorkOnTheRunningProgram()
        {
            using (var app = Ready())
            {
                var canvas = app.Root.Canvas.gameObject;
                var label = Add<Text>(canvas, "Label");
                label.text = "Button.Yes";
                label.gameObject.AddComponent<LocalizationComponent>();
                var button = Add<UnityEngine.UI.Button>(canvas, "Play");
                var clicks = 0;
                button.onClick.AddListener(() => clicks++);
                var countdown = Add<Text>(button.gameObject, "Countdown");
                button.gameObject.AddComponent<ButtonTimer>().Init(new ButtonTimerModel { TimerValue = 2, CountDownLabel = "Play in {0}", CountDownTarget = countdown });
                var touch = Add<TouchReceiver>(canvas, "Touch");
                NotifierHelper.Show("ContactSupport.Success", NotificationType.Information);
                app.Root.SetLoadingBarValue(250, 1000, "download");
                app.Root.SetMouseEnabled(true);
                app.Device.Step(0.05f);

                Assert.Equal("Yes", label.text);
                Assert.Equal("Play in 2", countdown.text);
                Assert.Equal("Touch Collider", touch.transform.GetChild(0).name);
                Assert.Equal(0.25f, app.Root.LoadingBar.fillAmount);
                Assert.True(Cursor.visible && app.Root.Canvas.GetComponent<GraphicRaycaster>().enabled);
                app.UntilShown("The e-mail has been sent to the support.");

                app.Device.Run(5.1f, 0.05f);
                Assert.Equal(1, clicks);
                Assert.DoesNotContain("The e-mail has been sent to the support.", app.Screen);
                app.Root.SetMouseEnabled(false);
                Assert.False(Cursor.visible);
                canvas.AddComponent<QuitOnEscape>();
                app.Press(KeyCode.Escape);
                Assert.True(Application.HostQuitRequested);
            }
        }

        // Signed in to the main menu behind the licence check (as the check would).
        private static AppHarness MediaCenter()
        {
            var app = MenuTests.Start();
            MenuTests.SignIn(app);
            app.UntilShown("TV Shows");
            return app;
        }

        [Fact]
        public void MediaCenterUiPiecesWorkOnTheSignedInProgram()
        {
            using (var app = MediaCenter())
            {
                // The context menu of the focused tile opens the menu bar on that tile's options.
                app.Press(KeyCode.RightArrow);
                app.Root.ShowContextualPopup();
                app.UntilShown("Identify");
                Assert.NotNull(app.Find<ContextMenuComponent>());
                Assert.True(app.Root.MenuBar.IsVisible);
                app.Root.HideContextualPopup();
                app.Root.MenuBar.OnClose(true);

                app.Root.ContactSupport();
                app.UntilShown("Send an e-mail");
                app.Press(KeyCode.UpArrow);
                app.Press(KeyCode.Return);
                app.UntilShown("The e-mail has been sent to the support.");
                Assert.Single(AppHarness.Server.Received("ContactSupport"));
                Assert.Null(app.Find<ContextMenuComponent>());

                // The banner blinks once an internet check fails (every 15 s), fades when one passes.
                var banner = app.Root.NoInternetWarnerComponent.CanvasGroup;
                try
                {
                    AppHarness.Server.InternetDown = true;
                    app.Device.Run(16f, 0.25f);
                    app.Until(() => banner.alpha > 0.5f, "the banner");
                }
                finally { AppHarness.Server.InternetDown = false; }
                app.Device.Run(16f, 0.25f);
                app.Until(() => banner.alpha <= 0f, "the banner to fade");

                var canvas = app.Root.Canvas.gameObject;
                var selections = 0;
                var trigger = Add<TriggerSelectableComponent>(canvas, "Trigger");
                trigger.OnSelected = () => selections++;
                EventSystem.current.SetSelectedGameObject(trigger.gameObject);
                app.Device.Step(0.05f);
                EventSystem.current.SetSelectedGameObject(null);
                app.Device.Step(0.05f);
                Assert.Equal(1, selections);

                var curve = canvas.AddComponent<CurveAnimation>();
                curve.Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
                curve.Min = new Vector2(10, 100);
                curve.Max = new Vector2(30, 300);
                Assert.Equal(131.25f, curve.GetYFromX(15), 3);
                Assert.Equal(20f, curve.GetXFromAbsciss(0.5f), 3);

                // SetText: French only for exactly fr-FR.
                var texts = new[] { "fr-FR", "fr-BE" }.Select(culture =>
                {
                    RenvetecBusiness.Instance.Configuration.LastCultureUsed = culture;
                    var text = Add<Text>(canvas, culture).gameObject.AddComponent<SetText>();
                    text.frenchMessage = "Bonjour";
                    text.englishMessage = "Hello";
                    app.Device.Step(0.05f);
                    return text.GetComponent<Text>().text;
                }).ToArray();
                Assert.Equal(new[] { "Bonjour", "Hello" }, texts);

                var remote = RenvetecController.Instance.VirtualRemote;
                remote.HideOrShow(false);
                Assert.False(remote.isActiveAndEnabled);
                remote.HideOrShow(true);
                Assert.True(remote.GetComponent<VirtualRemoteKeyboardComponent>().Ok.isActiveAndEnabled);
            }
        }

        // Each report is "source:current/total"; the bar is updated after each one.
        [Theory]
        [InlineData("a:250/1000", 0.25f)]
        [InlineData("a:250/1000 b:50/100", 0.25f)]
        [InlineData("a:250/1000 b:1000/2000", 0.5f)]
        [InlineData("a:250/1000 b:0/0 a:500/1000", 0.5f)]
        [InlineData("a:1000/1000 b:10/100", 0.1f)]
        public void TheLargestTotalOwnsTheLoadingBarUntilItIsFull(string reports, float fill)
        {
            using (var app = new AppHarness())
            {
                foreach (var report in reports.Split(' '))
                {
                    var parts = report.Split(':', '/');
                    app.Root.SetLoadingBarValue(long.Parse(parts[1]), long.Parse(parts[2]), parts[0]);
                    app.Root.UpdateLoadingFillValue();
                }

                Assert.Equal(fill, app.Root.LoadingBar.fillAmount, 3);
            }
        }

        [Theory]
        [InlineData("en-US", "CollectionStats.AccountName", "Account: me")]
        [InlineData("en-US", "Two.Dots.Key", "Two.Dots.Key")]
        [InlineData("fr-FR", "Button.Yes", "Oui")]
        [InlineData("ar-AE", "Button.Yes", "\uFEE2\uFECC\uFEE7")]
        public void KeysOfOneDotAreTranslatedWithTheirPlaceholdersAndRightToLeftShaping(string culture, string key, string expected)
        {
            var resources = Resources.HostRoot;
            var folder = Path.Combine(Path.GetTempPath(), "api-languages");
            Directory.CreateDirectory(Path.Combine(folder, "Languages"));
            File.WriteAllText(Path.Combine(folder, "Languages", "Languages.txt"),
                File.ReadAllText(Path.Combine(resources, "Languages", "Languages.txt")) + "\n[ar-AE]\nButton.Yes=\u0646\u0639\u0645\n");
            try
            {
                Resources.HostRoot = folder;
                LanguageLoader.LoadRessource();
                LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture(culture));

                Assert.Equal(System.Text.RegularExpressions.Regex.Unescape(expected), LocalizationComponent.TranslateText(key, "me"));
            }
            finally
            {
                Resources.HostRoot = resources;
                LanguageLoader.LoadRessource();
                LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture("en-US"));
            }
        }

        // Parent 300 wide, text 500: it starts left-aligned at 100 and moves left at Speed 100/s;
        // past -400 it starts again just past the right edge, at 400.
        [Theory]
        [InlineData(1.0f, 0f)]
        [InlineData(5.0f, -400f)]
        [InlineData(5.1f, 400f)]
        public void AMarqueeWrapsToTheRightOnceOut(float seconds, float x)
        {
            using (var app = new AppHarness())
            {
                var parent = new GameObject("Parent").AddComponent<RectTransform>();
                parent.sizeDelta = new Vector2(300, 40);
                var text = Add<Text>(parent.gameObject, "Long title");
                text.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 40);
                var marquee = text.gameObject.AddComponent<LongTextHelper>();
                marquee.AnimationActive = true;
                EngineHost.Step(0f);

                for (var t = 0f; t < seconds - 1e-3f; t += 0.1f) EngineHost.Step(0.1f);

                Assert.Equal(x, text.GetComponent<RectTransform>().anchoredPosition.x, 2);
            }
        }

        [Theory]
        [InlineData(0.4f, false)]
        [InlineData(0.6f, true)]
        public void HoldingAnArrowRepeatsFasterAfterHalfASecond(float seconds, bool fast)
        {
            using (var app = Ready())
            {
                Input.HostHold(KeyCode.RightArrow);
                app.Device.Run(seconds, 0.05f);
                Assert.Equal(fast, app.Root.IsFastRate);

                Input.HostRelease(KeyCode.RightArrow);
                app.Device.Step(0.05f);
                Assert.False(app.Root.IsFastRate);
                Assert.Equal(10, app.Root.StandaloneInputModule.inputActionsPerSecond);
            }
        }
    }
}
