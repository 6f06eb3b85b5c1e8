/*
 * Drives the whole application through AppHarness, with key presses and timed frames against a
 * simulated device and a local server. It covers idle-time screen savers, the video tiles, update
 * offers and downloads, the device's screen-saver lock and the clean-up of downloaded videos at
 * sign-in. Helpers first bring the app to a known state: ToLicenceCheck answers the start-up
 * screens and SignedIn goes through MenuTests to the main menu. Open and Back press keys only once
 * a menu is idle and focused. AppHarness.Server is static and shared, so tests that change its
 * speed, versions or connectivity restore them in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.MireVideo;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Update;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class IdleUpdateTests
    {
        /// <summary>
        /// Videos and the output configuration are written and read here directly by the tests, and
        /// they stay on disk between tests.
        /// </summary>
        private const string Common = "/sdcard/Android/data/com.elvenix.global/";

        // Answers the start-up screens (English, remote help, alert, the companion offer as told,
        // welcome) until the login form of the licence check: RootController counts the idle time.
        private static void ToLicenceCheck(AppHarness app, bool takeServiceUpdate = false)
        {
            // Nothing is pressed until the first connectivity check has found the internet.
            app.Until(() => app.Root.FirstPing && RenvetecBusiness.Instance.IsInternetActive, "the first internet check");
            app.Until(() =>
            {
                if (app.Find<LogInComponent>() != null) return true;
                var screen = app.Screen;
                // Each pass presses at most one arrow and then Return, then runs ten 0.05 s frames
                // (0.5 s) so the next screen can appear before the text is read again.
                if (screen.Contains("Are you sure to choose this language ?")) app.Press(KeyCode.UpArrow);
                else if (screen.Contains("A new version of the Renvetec service"))
                {
                    // With takeServiceUpdate the loop stops on the offer itself and leaves it open
                    // for the caller; otherwise DownArrow is pressed before the Return below.
                    if (takeServiceUpdate) return true;
                    app.Press(KeyCode.DownArrow);
                }
                app.Press(KeyCode.Return);
                for (var i = 0; i < 10; i++) app.Device.Step(0.05f);
                return false;
            }, "the licence check");
        }

        // As the licence check does once the licence is valid; the media-center update offer is
        // taken or declined.
        private static void StartApplication(AppHarness app, bool takeUpdate)
        {
            app.Root.StartApplication();
            app.UntilShown("Media Center 1.1.0");
            // Return alone answers the first choice; DownArrow first moves to the other one.
            if (!takeUpdate) app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
        }

        // Frames as short as the screen saver's fades, so that its timers meet as on the device.
        private static void Idle(AppHarness app, float seconds)
        {
            // Steps of 0.25 s, so 10 s of idle is 40 frames; the last step can overshoot the
            // requested time by less than 0.25 s.
            for (var t = 0f; t < seconds; t += 0.25f) app.Device.Step(0.25f);
        }

        // Behind the licence check on the stored configuration, with these tiles last in the main menu
        // (the stand-in keeps them until Reload).
        private static AppHarness SignedIn(string configuration, params string[] tiles)
        {
            var app = MenuTests.Start(configuration);
            foreach (var tile in tiles)
                AppHarness.Server.AddButton(new Guid("10000000-0000-0000-0000-000000000001"), tile);
            MenuTests.SignIn(app);
            app.UntilShown("TV Shows");
            return app;
        }

        private static void UntilMenuFocused(AppHarness app)
        {
            // Keys are sent only once all of these hold: the controller is idle, the last menu
            // exists and is ready, and its view has the focus.
            app.Until(() => RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle && RenvetecController.Instance.LastMenuComponent != null
                && ((Assets.Scripts.Components.Menu.MenuComponent)RenvetecController.Instance.LastMenuComponent).IsReady && NavigationController.Instance.HasFocus(RenvetecController.Instance.LastMenuComponent.View), "the menu with the focus");
        }

        // Return on the tile of that text, once its menu has the focus: the arrows bring the focus to it.
        private static void Open(AppHarness app, string tile)
        {
            app.UntilShown(tile);
            UntilMenuFocused(app);
            Func<string> focused = () => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<ActorButtonComponent>().Button.Text;
            // At most ten RightArrow presses. If the tile still lacks the focus, the assert fails
            // rather than pressing Return on another tile.
            for (var i = 0; i < 10 && focused() != tile; i++) app.Press(KeyCode.RightArrow);
            Assert.Equal(tile, focused());
            app.Press(KeyCode.Return);
        }

        private static void Back(AppHarness app, string shown, string gone)
        {
            // After Escape, the previous menu's text must show and the text of the menu just left
            // must be gone.
            UntilMenuFocused(app);
            app.Press(KeyCode.Escape);
            app.UntilShown(shown);
            Assert.DoesNotContain(gone, app.Screen);
        }

        private static Component Saver(AppHarness app)
        {
            // Either kind of screen saver under the root, or null when neither is present.
            return (Component)app.Root.GetComponentInChildren<ScreenSaverComponent>() ?? app.Root.GetComponentInChildren<TradeshowScreenSaverComponent>();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void IdleShowsTheScreenSaverOverAHiddenScreenAndAKeyBringsItBack(bool tradeshow)
        {
            using (var app = SignedIn(tradeshow ? MenuTests.Configuration.Replace("{\"LastCultureUsed\"", "{\"UseTradeshowScreenSaver\":true,\"LastCultureUsed\"") : MenuTests.Configuration))
            {
                Assert.Equal(tradeshow ? 60 : 630, app.Root.SleepTrigger); // tradeshow, or the device's 10 minutes + 30 s

                // Ten seconds past the trigger, for example 640 s in the normal case, so the sleep
                // has surely begun.
                Idle(app, app.Root.SleepTrigger + 10);
                Assert.True(app.Root.IsSleeping);
                Assert.NotNull(Saver(app));
                Assert.DoesNotContain("TV Shows", app.Screen);
                var pictures = 0;
                if (tradeshow)
                {
                    // Each picture stays its TimeAlive (10 s), with its fades.
                    var image = app.Root.GetComponentInChildren<TradeshowScreenSaverComponent>().Image;
                    var shown = image.sprite;
                    // Picture changes are counted over 30 s. At 10 s per picture, two or three
                    // changes fit, depending on how far the first picture had already run.
                    for (var t = 0f; t < 30f; t += 0.25f)
                    {
                        app.Device.Step(0.25f);
                        if (image.sprite != shown) pictures++;
                        shown = image.sprite;
                    }
                    Assert.InRange(pictures, 2, 3);
                }
                // Cleared so that the version request checked below can only come from the
                // wake-up.
                AppHarness.Server.ClearReceived();

                app.Press(KeyCode.Space);
                // One key ends the sleep at once and the menu shows again, while the saver itself
                // leaves over later frames.
                Assert.False(app.Root.IsSleeping);
                Assert.Contains("TV Shows", app.Screen);
                app.Until(() => Saver(app) == null, "the screensaver to leave");
                // Waking sends a fresh version list request to the server.
                app.Until(() => AppHarness.Server.ReceivedUrls().Any(u => u.Contains("/Version/List?application=Zappiti")), "the update check");
                if (!tradeshow) return;

                // The next sleep shows one screensaver again.
                Idle(app, 70);
                // 70 s is past the 60 s tradeshow trigger, and only one saver may exist
                // afterwards, not a second one beside the first.
                Assert.True(app.Root.IsSleeping);
                Assert.Single(app.Root.GetComponentsInChildren<TradeshowScreenSaverComponent>());
            }
        }

        // The companion service's offer forbids the screensaver; a key starts the count again.
        [Theory]
        [InlineData("frozen", 700f)]
        [InlineData("reset", 1200f)]
        public void IdleCount(string rule, float seconds)
        {
            using (var app = new AppHarness())
            {
                // The frozen case stops on the companion offer and leaves it open; the reset case
                // goes on to the login form.
                ToLicenceCheck(app, rule == "frozen");

                // Frozen idles 700 s in two halves of 350 s, past the 630 s trigger, so only the
                // open offer can keep the sleep away. Reset idles 1200 s in two halves of 600 s,
                // each below 630 s, so staying awake relies on the key restarting the count.
                Idle(app, seconds / 2);
                if (rule == "reset") app.Press(KeyCode.Space);
                Idle(app, seconds / 2);

                Assert.False(app.Root.IsSleeping);
            }
        }

        // Return on each tile lists its folders, on a folder its videos, on a video downloads it and
        // plays it; Escape goes back folder by folder to the main menu.
        [Fact]
        public void TestPatternAndTrinnovTilesBrowseDownloadAndPlayTheirVideos()
        {
            Directory.CreateDirectory(Common + "MireVideo");
            Directory.CreateDirectory(Common + "Trinnov");
            // Configuration that makes the player choose the TV resolution from the video being
            // launched.
            File.WriteAllText(Common + "directOutputConfiguration.xml", "<Config><DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>true</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>0</ForceResolutionValue></DirectOutputConfiguration></Config>");
            var bars = Common + "MireVideo/bars-1080p.mp4";
            var demo = Common + "Trinnov/demo-surround.mp4";
            // The demo is removed so it must be downloaded, while the bars file is kept short so
            // it must be fetched again.
            File.Delete(demo);
            File.WriteAllText(bars, "cut short"); // 1 KB or less: downloaded again
            try
            {
                using (var app = SignedIn(MenuTests.Configuration,
                    "{\"Id\":\"40000000-0000-0000-0000-000000000001\",\"Type\":19,\"Text\":\"Test patterns\",\"Icon\":\"menu-mire\"}",
                    "{\"Id\":\"40000000-0000-0000-0000-000000000002\",\"Type\":21,\"Text\":\"Trinnov\",\"Icon\":\"menu-trinnov\"}"))
                {
                    // At 1000 bytes per second the 2051-byte file takes about two seconds. That is
                    // long enough to press Cancel and to see the progress bar between 0 and 1.
                    AppHarness.Server.WebHostBytesPerSecond = 1000;
                    Open(app, "Test patterns");
                    Open(app, "HD");

                    // 100 bytes of free space is too little for the video, so the space warning
                    // must appear; -1 is set again for the later steps.
                    app.Device.FreeSpace = 100;
                    Open(app, "Colour bars");
                    app.UntilShown("There is not enough space left on the player.");
                    app.Device.FreeSpace = -1;

                    ExternalAssetDownloader loader = null;
                    Open(app, "Colour bars");
                    app.Until(() => (loader = app.Root.GetComponentInChildren<ExternalAssetDownloader>()) != null, "the download");
                    app.UntilShown("Cancel");
                    app.Press(KeyCode.Return);
                    // Cancel must remove the downloader and its tmp file and leave the short file
                    // in place.
                    app.Until(() => loader == null && File.Exists(bars) && !File.Exists(bars + "tmp"), "the cancel");

                    Open(app, "Colour bars");
                    app.Until(() => (loader = app.Root.GetComponentInChildren<ExternalAssetDownloader>()) != null, "the download");
                    var progress = loader.GetComponentInChildren<Slider>();
                    app.Until(() => progress.value > 0f && progress.value < 1f, "the progress");
                    app.Until(() => app.Device.VideosPlayed.Count == 1, "the test pattern to play");
                    Assert.Equal(bars, app.Device.VideosPlayed[0].Path);
                    // 2051 bytes is the full copy from the server, replacing the short file.
                    Assert.Equal(2051, new FileInfo(bars).Length);
                    Assert.Equal(new[] { 15 }, app.Device.TvSystemsSet); // 1080P @ 24Hz, for 1920x1080 at 24 fps
                    app.Device.FinishPlayback();
                    // After playback ends, the TV system is set a second time, back to 0.
                    app.Until(() => app.Device.TvSystemsSet.Count == 2, "the TV system to come back");
                    Assert.Equal(0, app.Device.TvSystemsSet[1]);

                    Back(app, "HD", "Colour bars");
                    Back(app, "TV Shows", "HD");
                    // The browser must be gone before the next tile opens.
                    app.Until(() => app.Root.GetComponentInChildren<MireVideoComponent>() == null, "the browser to close");

                    Open(app, "Trinnov");
                    Open(app, "Demos");
                    Open(app, "Surround demo");
                    app.Until(() => app.Device.VideosPlayed.Count == 2, "the demo to play");
                    Assert.Equal(demo, app.Device.VideosPlayed[1].Path);
                    app.Device.FinishPlayback();
                    Back(app, "Demos", "Surround demo");
                    Back(app, "TV Shows", "Demos");
                }
            }
            finally
            {
                // Reset in finally because the server is shared: the slow speed and the added
                // tiles would otherwise reach later tests.
                AppHarness.Server.WebHostBytesPerSecond = 0;
                AppHarness.Server.Reload();
            }
        }

        [Fact]
        public void UpdateShowsTheChangelogOfItsVersionDownloadsAndInstalls()
        {
            using (var app = new AppHarness())
            {
                ToLicenceCheck(app);
                app.Root.StartApplication();
                app.UntilShown("Media Center 1.1.0");
                // A slow changelog server: the view shows meanwhile.
                AppHarness.Server.WebHostBytesPerSecond = 100;
                try
                {
                    // Return takes the offer; at 100 bytes per second the changelog arrives
                    // slowly, so the view must already show without its text.
                    app.Press(KeyCode.Return);
                    app.UntilShown("Installed version");
                    Assert.DoesNotContain("Search by director", app.Screen);
                }
                finally { AppHarness.Server.WebHostBytesPerSecond = 0; }

                // Once the speed is restored, the changelog text arrives for the offered version
                // only.
                app.UntilShown("Search by director");
                Assert.DoesNotContain("Test patterns in their TV system", app.Screen); // the next version's
                // The request names the offered version, 1.1, and the en-US culture.
                Assert.Contains(AppHarness.Server.ReceivedUrls(), u => u.Contains("/Changelog?application=video&culture=en-US&version=1.1"));
                app.UntilShown("Download complete.");
                // Leaving the application before Install and coming back does not quit it.
                EngineHost.SendApplicationFocus(false);
                EngineHost.SendApplicationFocus(true);
                Assert.False(Application.HostQuitRequested);
                app.Press(KeyCode.Return);

                var package = AppHarness.DataFolder + "/updates/Zappiti-1.1.0.apk";
                // Install opens the downloaded package from the updates folder under DataFolder.
                app.Until(() => app.Device.FilesOpened.Contains(package), "the installer");
                Assert.StartsWith("Stand-in package Zappiti", File.ReadAllText(package));
                EngineHost.SendApplicationFocus(true); // back from the installer
                // Regaining the focus after the installer was opened is what requests the quit,
                // unlike the focus change before Install.
                Assert.True(Application.HostQuitRequested);
            }
        }

        // A download that fails is not reported complete, and Install has nothing to install.
        [Fact]
        public void UpdateThatCannotDownloadSaysSo()
        {
            using (var app = new AppHarness())
            {
                ToLicenceCheck(app);
                app.Root.StartApplication();
                app.UntilShown("Media Center 1.1.0");
                // With the internet down, the download must end on the failure message and never
                // report completion; connectivity is restored in finally for later tests.
                AppHarness.Server.InternetDown = true;
                try
                {
                    app.Press(KeyCode.Return);
                    app.UntilShown("The action failed.");
                    Assert.DoesNotContain("Download complete.", app.Screen);
                }
                finally { AppHarness.Server.InternetDown = false; }
            }
        }

        [Theory]
        [InlineData("1.1.0", true)]
        [InlineData("1.0.0", false)]
        public void UpdatePopupOffersOnlyANewerVersion(string published, bool offered)
        {
            using (var app = new AppHarness())
            {
                try
                {
                    // Only the published version changes between the cases: the test expects 1.1.0
                    // to be offered and 1.0.0 not.
                    AppHarness.Server.SetVersions("Zappiti", published);
                    ToLicenceCheck(app);
                    app.Root.StartApplication();

                    // Waits for whichever comes first: the popup, or the controller instance that
                    // appears once the media center starts with no offer.
                    app.Until(() => app.Find<UpdatePopupComponent>() != null || RenvetecController.Instance != null, "the offer or the media center");
                    var popup = app.Find<UpdatePopupComponent>();
                    Assert.Equal(offered, popup != null);
                    // The popup's presence and UpdateHelper's answer must agree.
                    Assert.Equal(offered, Assets.Scripts.Helpers.UpdateHelpers.UpdateHelper.IsUpdateAvailable());
                    if (!offered) return;
                    app.UntilShown("Update the player");
                    Assert.Contains("Media Center 1.1.0", app.Screen);
                    // The popup shows its media-center sprite as the logo.
                    Assert.Same(popup.MediaCenterLogo, popup.Logo.sprite);
                }
                finally { AppHarness.Server.Reload(); }
            }
        }

        [Fact]
        public void CompanionServiceUpdateDownloadsItsOwnPackage()
        {
            using (var app = new AppHarness())
            {
                ToLicenceCheck(app, true);
                // The loop stopped on the service's offer, and this Return takes it.
                app.Press(KeyCode.Return);

                app.UntilShown("Download complete.");
                // The download request names the service's own application, not the media center.
                Assert.Contains(AppHarness.Server.ReceivedUrls(), u => u.Contains("/Version/Download?application=RenvetecService"));
                // The view starts on Install now: Return installs the service's package.
                app.Press(KeyCode.Return);
                // The opened file lies under updates in DataFolder and its name starts with the
                // service's prefix.
                app.Until(() => app.Device.FilesOpened.Any(f => f.StartsWith(AppHarness.DataFolder + "/updates/RenvetecService")), "the installer");
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeviceLockIsKeptOnResumeWhileAConditionHolds(bool held)
        {
            using (var app = new AppHarness())
            {
                // One frame first, so that the root's components exist before the manager is
                // fetched.
                app.Device.Step(0.05f);
                var manager = app.Root.GetComponent<ExternalScreenSaverManagerComponent>();
                manager.GetLockFile();
                // The lock is taken first, and then a release condition named video is added that
                // returns held.
                manager.AddConditionForReleaseLockFile("video", () => held);

                // On resume the lock is expected to stay only while the condition holds; with held
                // false it is released.
                EngineHost.SendApplicationPause(false);

                Assert.Equal(held, app.Device.ScreenSaverLocked);
            }
        }

        // The sign-in deletes the downloaded videos that the remote indexes no longer list, or that
        // are older than the server's copy. The indexes list a new.mp4 that the server does not
        // have yet: its check fails, the file stays, and the files on either side are still checked.
        [Fact]
        public void SignInCleansTheDownloadedVideos()
        {
            // The order here matches the expected flags in the final assert.
            var files = new[] { "MireVideo/bars-1080p.mp4", "MireVideo/gone.mp4", "MireVideo/new.mp4", "MireVideo/old.mp4", "Trinnov/demo-surround.mp4", "Trinnov/new.mp4", "Trinnov/gone.mp4" };
            foreach (var file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Common + file));
                File.WriteAllText(Common + file, "video");
            }
            // files[4], the demo, gets an early creation time, so it counts as older than the
            // server's copy.
            File.SetCreationTimeUtc(Common + files[4], new DateTime(2023, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            var data = MenuTests.CopyOfTheCollection("clean-up-collection", menus => { });
            foreach (var index in new[] { "/hosts/media-storage.example/mire/hd/index.xml", "/hosts/mediacloud.example/trinnov/demos/index.xml" })
                File.WriteAllText(data + index, File.ReadAllText(data + index).Replace("</root>", "<video name=\"new.mp4\" url=\"https://mediacloud.example/trinnov/demos/new.mp4\" /></root>"));

            using (var app = MenuTests.Start())
            {
                AppHarness.Server.Reload(data);
                MenuTests.SignIn(app);
                app.UntilShown("TV Shows");
                // Expected kept: the bars file (listed) and both new.mp4 files (listed, but their
                // check fails). Expected deleted: the gone files, old.mp4 and the old demo.
                Assert.Equal(new[] { true, false, true, false, false, true, false }, files.Select(k => File.Exists(Common + k)));
            }
        }
    }
}
