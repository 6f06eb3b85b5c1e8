using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Globalization;
using System.Diagnostics;
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Components.VirtualRemote;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ApiUiTests
    {
        private static readonly Guid LongRoad = new Guid("30000000-0000-0000-0000-000000000001");
        private static readonly Guid StoredUser = new Guid("70000000-0000-0000-0000-000000000007");

        // The player of MenuTests, which keeps the user of an earlier run.
        private static AppHarness Start(string configuration = MenuTests.Configuration, Action<DeviceStandIn.Device> setUp = null)
        {
            return MenuTests.Start(configuration.Replace("\"Ip\"", "\"AuthKey\":\"" + StoredUser + "\",\"Ip\""), setUp);
        }

        private class Answer
        {
            public ErrorCode ErrorCode { get; set; }
        }

        // What the player's API answers: the HTTP status and the body.
        private static Tuple<int, string> Send(AppHarness app, string path, string body)
        {
            using (var client = new HttpClient())
            {
                var posted = client.PostAsync("http://127.0.0.1:8990" + path, new StringContent(body));
                app.Until(() => posted.IsCompleted, path + " answered");
                return Tuple.Create((int)posted.Result.StatusCode, posted.Result.Content.ReadAsStringAsync().Result);
            }
        }

        private static T Post<T>(AppHarness app, string function, object request)
        {
            return JsonReader.Deserialize<T>(Send(app, "/" + function, JsonWriter.Serialize(request)).Item2);
        }

        [Fact]
        public void TheApiServesOnlyTheUserThisRunSignedInBehindTheLicenceCheck()
        {
            using (var app = Start())
            {
                // The licence check on screen (the licence server refuses): the stored user is not served.
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
                foreach (var function in new[] { "ConnectionDetails", "Media", "Menu", "StartVideo", "Press", "LaunchApp" })
                    Assert.Equal(ErrorCode.NotLogged, Post<Answer>(app, function, new MediaRequest { Id = LongRoad }).ErrorCode);
                Assert.Empty(app.Device.VideosPlayed);
                Assert.Empty(app.Device.KeysPressed);

                MenuTests.SignIn(app);
                var details = Post<ConnectionDetailsResult>(app, "ConnectionDetails", new ConnectionDetailsRequest());
                Assert.Equal(new object[] { StoredUser, "Movies", "127.0.0.1", 8585 }, new object[] { details.AuthKey, details.Collection, details.ServerIp, details.ServerPort });
                Assert.Equal("The Long Road", Post<MediaResult>(app, "Media", new MediaRequest { Id = LongRoad }).Media.Title);
                var menu = Post<MenuResult>(app, "Menu", new MenuRequest { Id = new Guid("20000000-0000-0000-0000-000000000001"), Type = Assets.Scripts.API.MenuType.Menu }).Menu;
                Assert.Contains("The Long Road", menu.Buttons.Select(b => b.Text));
                Assert.NotEmpty(Post<PictureResult>(app, "Picture", new PictureRequest { Hash = "poster-long-road", Type = Assets.Scripts.Business.Pictures.PictureTypeEnum.Poster }).Data);
                Assert.False(Post<IsPlayingResult>(app, "IsPlaying", new IsPlayingRequest()).IsPlaying);
                Assert.Equal(ErrorCode.None, Post<LastMediaResult>(app, "LastMedia", new LastMediaRequest()).ErrorCode);
                Assert.Equal(ErrorCode.None, Post<IsAliveResult>(app, "IsAlive", new IsAliveRequest()).ErrorCode);
                // The companion is installed; opening an application needs a valid licence.
                Assert.Equal(new[] { ErrorCode.None, ErrorCode.None, ErrorCode.Exist, ErrorCode.Failed },
                    new[] { "CheckRenvetecService", "StartRenvetecService", "InstallRenvetecService", "LaunchApp" }.Select(f => Post<Answer>(app, f, new LaunchAppRequest { ApplicationName = "RenvetecExplorer" }).ErrorCode));
                Assert.Contains("Press a key of the player's remote", Send(app, "/Swagger", "").Item2);

                Assert.Equal(ErrorCode.BadApiKey, Post<Answer>(app, "Media", new MediaRequest { ApiKey = Guid.NewGuid(), Id = LongRoad }).ErrorCode);
                Assert.Equal(400, Send(app, "/Media", "{\"Id\":").Item1);
                Assert.Equal(404, Send(app, "/Rewind", "{}").Item1);

                // A key pressed on this player from another's remote goes to the player and counts as activity.
                for (var t = 0; t < 400; t += 5) app.Device.Step(5f);
                Assert.Equal(ErrorCode.None, Post<Answer>(app, "Press", new PressRequest { Key = "KEYCODE_DPAD_UP", Count = 1 }).ErrorCode);
                for (var t = 0; t < 400; t += 5) app.Device.Step(5f);
                Assert.False(app.Root.IsSleeping);
                Assert.Equal(new[] { "KEYCODE_DPAD_UP" }, app.Device.KeysPressed);
            }
        }

        [Fact]
        public void DuringNativePlaybackTheApiAnswersAndTheWakePressesAKeyOnThePlayer()
        {
            var file = Path.Combine(Path.GetTempPath(), "api-long-road.mkv");
            File.WriteAllText(file, "video");
            using (var app = Start())
            {
                MenuTests.SignIn(app);
                app.Device.PlaybackFrames = int.MaxValue / 2;
                var start = new StartVideoExRequest { MediaId = LongRoad, DatabasePath = file };
                Assert.Equal(ErrorCode.None, Post<StartVideoExResult>(app, "StartVideo", start).ErrorCode);
                app.Until(() => app.Device.IsPlaying, "the native player");

                // The main thread is paused while the player holds the screen.
                var watch = Stopwatch.StartNew();
                Assert.True(Post<IsPlayingResult>(app, "IsPlaying", new IsPlayingRequest()).IsPlaying);
                Assert.Equal(ErrorCode.Exist, Post<StartVideoExResult>(app, "StartVideoEx", start).ErrorCode);
                Assert.InRange(watch.Elapsed.TotalSeconds, 0, 1);
                Assert.Equal(file, app.Device.VideosPlayed.Single().Path);

                // Back from the player, the wake keeps it awake with a key pressed through its own API.
                app.Device.FinishPlayback();
                app.Until(() => app.Device.KeysPressed.Count >= 3, "the wake's key press");
                app.Device.Run(1f, 0.05f);
                Assert.Equal(new[] { "KEYCODE_UNKNOWN", "KEYCODE_UNKNOWN", "KEYCODE_UNKNOWN" }, app.Device.KeysPressed);
                app.Until(() => !Post<IsPlayingResult>(app, "IsPlaying", new IsPlayingRequest()).IsPlaying, "the end of playback");
            }
        }

        [Fact]
        public void WithNoPlayerFoundTheVirtualRemoteShowsAndReturnSendsItsKeys()
        {
            var video = Path.Combine(Path.GetTempPath(), "menu-tests-long-road.mkv");
            if (!File.Exists(video))
                Process.Start(new ProcessStartInfo("ffmpeg", "-v quiet -y -f lavfi -i color=black:s=1280x720:r=24 -t 1 -c:v libx264 -preset ultrafast \"" + video + "\"") { UseShellExecute = false }).WaitForExit();
            try
            {
                // In child mode Return on a movie tile plays it; the synopsis' help was seen. On a device
                // that is not a player (behind the device check, which gives it the mouse, as behind
                // the licence check) it plays on a player of the network.
                using (var app = Start(MenuTests.Configuration.Replace("\"SequenceStates\":{", "\"ParentalControlPinCode\":\"1234\",\"ParentalControlActive\":true,\"SequenceStates\":{\"HelpLeftRightButton\":true,"), d => d.IsRenvetecPlayer = false))
                {
                    AppHarness.Server.Reload();
                    AppHarness.Server.SetMediaField(LongRoad, "Path", video);
                    app.Until(() => app.Root.CurrentApplication is BadDeviceController, "the device check");
                    Assert.True(Cursor.visible && app.Root.Canvas.GetComponent<GraphicRaycaster>().enabled);
                    UnityEngine.Object.Destroy(app.Root.CurrentApplication.gameObject);
                    app.Root.StartApplication();
                    app.UntilShown("Update the player");
                    app.Press(KeyCode.DownArrow);
                    app.Press(KeyCode.Return);
                    var remote = RenvetecController.Instance.VirtualRemote;
                    var keys = remote.GetComponentsInChildren<VirtualRemoteKeyComponent>(true).Where(k => k.GetComponent<UnityEngine.UI.Button>() != null).ToList();
                    Assert.Equal(41, keys.Select(k => k.KeyCode).Distinct().Count(c => c.StartsWith("KEYCODE_")));
                    Assert.False(remote.isActiveAndEnabled);

                    // Remote playback with no player found: the notice shows for 5 s.
                    app.UntilShown("TV Shows");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Night Train");
                    app.Press(KeyCode.Return);
                    app.UntilShown("No player found.");
                    Assert.True(remote.isActiveAndEnabled);
                    Assert.Empty(app.Device.VideosPlayed);

                    // A wake presses a key on this player, now the target.
                    EngineHost.SendApplicationPause(true);
                    EngineHost.SendApplicationPause(false);
                    app.Until(() => app.Device.KeysPressed.Count >= 3, "the wake's key press");
                    app.Device.Run(5f, 0.05f);
                    Assert.Equal(new[] { "KEYCODE_UNKNOWN", "KEYCODE_UNKNOWN", "KEYCODE_UNKNOWN" }, app.Device.KeysPressed);
                    Assert.DoesNotContain("No player found.", app.Screen);

                    // The remote starts on its first key; the arrows go through its keys.
                    app.Press(KeyCode.Return);
                    // Each key is its own request: the next waits for the first to arrive.
                    app.Until(() => app.Device.KeysPressed.Count == 4, "the remote's first key");
                    app.Press(KeyCode.DownArrow);
                    app.Press(KeyCode.Return);
                    app.Until(() => app.Device.KeysPressed.Count == 5, "the remote's keys");
                    Assert.Equal(new[] { "KEYCODE_MEDIA_PREVIOUS", "KEYCODE_MEDIA_PLAY_PAUSE" }, app.Device.KeysPressed.Skip(3));
                }
            }
            finally { AppHarness.Server.Reload(); }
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
                // The menu key opens the context menu: the menu bar on the focused tile's options.
                app.Press(KeyCode.RightArrow);
                app.Until(() =>
                {
                    Input.HostButton("Options");
                    for (var i = 0; i < 20 && !app.Root.MenuBar.IsVisible; i++) app.Device.Step(0.05f);
                    return app.Root.MenuBar.IsVisible;
                }, "the bar");
                app.UntilShown("Identify");
                Assert.NotNull(app.Find<ContextMenuComponent>());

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

        // The focused showcase tile scrolls a title wider than the tile (142): it starts left-aligned
        // at 179 and moves left at 100/s; past -321 it starts again just past the right edge, at 321.
        // Unfocused, it stays left-aligned.
        [Fact]
        public void TheFocusedShowcaseTileScrollsItsLongTitleAndWrapsToTheRightOnceOut()
        {
            using (var app = MenuTests.Start(MenuTests.Configuration.Replace("\"Portait\"", "\"showcase\"")))
            {
                MenuTests.SignIn(app);
                app.Until(() => ShowcaseMenuComponent.Instance != null && ShowcaseMenuComponent.Instance.GetCurrentSelectedModel() != null, "the showcase");
                var title = ShowcaseMenuComponent.Instance.GetComponentsInChildren<Assets.Scripts.Components.ScrollList.ScrollListElementShowcaseModule>()
                    .Single(t => t.DataText.text == "The Long Road").DataText.GetComponent<RectTransform>();
                // The stand-in measures no text: the width a long title would take.
                title.sizeDelta = new Vector2(500, title.sizeDelta.y);
                app.Device.Run(1f, 0.05f);
                Assert.InRange(title.anchoredPosition.x, 60f, 85f);
                app.Device.Run(4.5f, 0.05f);
                Assert.InRange(title.anchoredPosition.x, 180f, 321f);

                app.Press(KeyCode.RightArrow);
                Assert.Equal(179f, title.anchoredPosition.x, 2);
            }
        }

        [Theory]
        [InlineData(0.4f, false)]
        [InlineData(0.6f, true)]
        public void HoldingAnArrowRepeatsFasterAfterHalfASecond(float seconds, bool fast)
        {
            using (var app = MenuTests.Start())
            {
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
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
