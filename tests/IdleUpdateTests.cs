using System;
using System.Collections;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Auth;
using Assets.Scripts.Components.MireVideo;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Components.Slideshow;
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
        private const string Common = "/sdcard/Android/data/com.elvenix.global/";

        // Answers the start-up screens (English, remote help, alert, the companion offer as told,
        // welcome) until the login form of the licence check: RootController counts the idle time.
        private static void ToLicenceCheck(AppHarness app, bool takeServiceUpdate = false)
        {
            app.Until(() => app.Root.FirstPing && RenvetecBusiness.Instance.IsInternetActive, "the first internet check");
            app.Until(() =>
            {
                if (app.Find<LogInComponent>() != null) return true;
                var screen = app.Screen;
                if (screen.Contains("Are you sure to choose this language ?")) app.Press(KeyCode.UpArrow);
                else if (screen.Contains("A new version of the Renvetec service"))
                {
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
            if (!takeUpdate) app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
        }

        private static void Idle(AppHarness app, float seconds)
        {
            for (var t = 0f; t < seconds; t += 5f) app.Device.Step(5f);
        }

        private static ScreenSaverComponent ScreenSaver(AppHarness app)
        {
            return app.Root.GetComponentInChildren<ScreenSaverComponent>();
        }

        [Fact]
        public void IdleShowsTheScreenSaverAndAKeyWakesItWithAnUpdateCheck()
        {
            using (var app = new AppHarness())
            {
                ToLicenceCheck(app);
                StartApplication(app, false);
                app.Until(() => RenvetecController.Instance != null, "the media center");
                // The canvas the media center's prefab carries.
                var canvas = RenvetecController.Instance.Canvas;
                canvas.AddComponent<Canvas>();
                var group = canvas.AddComponent<CanvasGroup>();
                Assert.Equal(630, app.Root.SleepTrigger); // the device's 10 minutes + 30 s

                Idle(app, 640);
                Assert.True(app.Root.IsSleeping);
                Assert.NotNull(ScreenSaver(app));
                Assert.Equal(0f, group.alpha);
                AppHarness.Server.ClearReceived();

                app.Press(KeyCode.Space);
                app.Until(() => ScreenSaver(app) == null, "the screensaver to leave");
                Assert.False(app.Root.IsSleeping);
                Assert.Equal(1f, group.alpha);
                app.Until(() => AppHarness.Server.ReceivedUrls().Any(u => u.Contains("/Version/List?application=Zappiti")), "the update check");
            }
        }

        [Theory]
        [InlineData("frozen", 700f, false)]
        [InlineData("reset", 1200f, false)]
        [InlineData("tradeshow", 65f, true)]
        public void IdleCount(string rule, float seconds, bool sleeping)
        {
            using (var app = new AppHarness())
            {
                ToLicenceCheck(app);
                if (rule == "frozen") NavigationController.Instance.CurrentActiveView.ForbidScreenSaver = true;
                if (rule == "tradeshow") RenvetecBusiness.Instance.Configuration.UseTradeshowScreenSaver = true;

                Idle(app, seconds / 2);
                if (rule == "reset") app.Press(KeyCode.Space);
                Idle(app, seconds / 2);

                Assert.Equal(sleeping, app.Root.IsSleeping);
                if (rule == "tradeshow")
                {
                    Assert.Equal(60, app.Root.SleepTrigger);
                    Assert.NotNull(app.Root.GetComponentInChildren<TradeshowScreenSaverComponent>());
                    Assert.Null(ScreenSaver(app));
                }
            }
        }

        [Fact]
        public void TestPatternIsDownloadedAgainOverASmallFileAndPlayedInItsTvSystem()
        {
            using (var app = new AppHarness())
            {
                ToLicenceCheck(app);
                StartApplication(app, false);
                app.Until(() => RenvetecController.Instance != null, "the media center");
                Directory.CreateDirectory(Common + "MireVideo");
                File.WriteAllText(Common + "directOutputConfiguration.xml", "<Config><DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>true</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>0</ForceResolutionValue></DirectOutputConfiguration></Config>");
                var local = Common + "MireVideo/bars-1080p.mp4";
                File.WriteAllText(local, "cut short");

                var mire = new GameObject("MireVideo").AddComponent<MireVideoComponent>();
                Func<string, Guid> button = text =>
                {
                    app.UntilShown(text);
                    return RenvetecController.Instance.LastMenuComponent.Menu.Buttons.Single(b => b.Text == text).Id;
                };
                mire.StartCoroutine(mire.ShowFolder(button("HD")));
                mire.StartCoroutine(mire.ShowVideo(button("Colour bars")));

                app.Until(() => app.Device.VideosPlayed.Count == 1, "the test pattern to play");
                Assert.Equal(local, app.Device.VideosPlayed[0].Path);
                Assert.Equal(2051, new FileInfo(local).Length);
                Assert.False(File.Exists(local + "tmp"));
                Assert.Equal(new[] { 15 }, app.Device.TvSystemsSet); // 1080P @ 24Hz, for 1920x1080 at 24 fps
                app.Device.FinishPlayback();
                app.Until(() => app.Device.TvSystemsSet.Count == 2, "the TV system to come back");
                Assert.Equal(0, app.Device.TvSystemsSet[1]);
            }
        }

        [Fact]
        public void UpdateShowsTheChangelogDownloadsAndInstalls()
        {
            using (var app = new AppHarness())
            {
                ToLicenceCheck(app);
                StartApplication(app, true);

                app.UntilShown("Search by director");
                Assert.True(Assets.Scripts.Helpers.UpdateHelpers.UpdateHelper.IsUpdateAvailable());
                app.UntilShown("Download complete.");
                app.Root.CanvasGrid.GetComponentInChildren<UpdaterViewComponent>().InstallNow();

                var package = AppHarness.DataFolder + "/updates/Zappiti-1.1.0.apk";
                app.Until(() => app.Device.FilesOpened.Contains(package), "the installer");
                Assert.StartsWith("Stand-in package Zappiti", File.ReadAllText(package));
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
                    AppHarness.Server.SetVersions("Zappiti", published);
                    ToLicenceCheck(app);
                    app.Root.StartApplication();

                    app.Until(() => app.Find<UpdatePopupComponent>() != null || RenvetecController.Instance != null, "the offer or the media center");
                    var popup = app.Find<UpdatePopupComponent>();
                    Assert.Equal(offered, popup != null);
                    Assert.Equal(offered, Assets.Scripts.Helpers.UpdateHelpers.UpdateHelper.IsUpdateAvailable());
                    if (!offered) return;
                    app.UntilShown("Update the player");
                    Assert.Contains("Media Center 1.1.0", app.Screen);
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
                app.Press(KeyCode.Return);

                app.UntilShown("Download complete.");
                Assert.Contains(AppHarness.Server.ReceivedUrls(), u => u.Contains("/Version/Download?application=RenvetecService"));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeviceLockIsKeptOnResumeWhileAConditionHolds(bool held)
        {
            using (var app = new AppHarness())
            {
                app.Device.Step(0.05f);
                var manager = app.Root.GetComponent<ExternalScreenSaverManagerComponent>();
                manager.GetLockFile();
                manager.AddConditionForReleaseLockFile("video", () => held);

                EngineHost.SendApplicationPause(false);

                Assert.Equal(held, app.Device.ScreenSaverLocked);
            }
        }

        // Each transition over a list of pictures: hidden, then shown within its time, as a
        // slideshow would run it.
        [Theory]
        [InlineData("SlideNoTransitionComponent", 0f)]
        [InlineData("SlideshowSequentialFadeComponent", 2f)]
        [InlineData("SlideCutOffComponent", 2f)]
        public void SlidesShowEachPictureWithTheirTransition(string transition, float seconds)
        {
            EngineHost.Reset();
            var go = new GameObject("Slide");
            go.AddComponent<Image>();
            go.AddComponent<AspectRatioFitter>();
            var slide = (AbstractSlideComponent)go.AddComponent(typeof(AbstractSlideComponent).Assembly.GetType("Assets.Scripts.Components.Slideshow." + transition));
            slide.InitComponent();
            var pictures = Resources.LoadAll<Sprite>("TradeshowBackgrounds");
            Assert.Equal(2, pictures.Length);

            foreach (var picture in pictures)
            {
                slide.StartCoroutine(slide.Hide());
                EngineHost.Run(seconds + 0.5f, 0.25f);
                Assert.Equal(SlideStateEnum.Hidden, slide.SlideState);

                slide.SetPicture(picture);
                slide.StartCoroutine(slide.Show());
                var start = Time.time;
                while (slide.SlideState != SlideStateEnum.Visible && Time.time - start < 5f) EngineHost.Step(0.25f);
                Assert.Equal(SlideStateEnum.Visible, slide.SlideState);
                Assert.InRange(Time.time - start, seconds - 0.3f, seconds + 0.3f);
                Assert.Same(picture, slide.SlidePicture.sprite);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DownloadStopsWhenCancelledOrShortOfSpace(bool shortOfSpace)
        {
            using (var app = new AppHarness(d => d.FreeSpace = shortOfSpace ? 100 : -1))
            {
                var destination = Common + "MireVideo/bars-1080p.mp4";
                Directory.CreateDirectory(Common + "MireVideo");
                File.Delete(destination);
                var downloader = new GameObject("Loader").AddComponent<ExternalAssetDownloader>();
                var download = downloader.DownloadVideo("https://media-storage.example/mire/hd/bars-1080p.mp4", destination);
                while (download.MoveNext()) { }
                if (!shortOfSpace) downloader.CancelDownload();

                for (var i = 0; i < 20; i++) { app.Device.Step(0.05f); System.Threading.Thread.Sleep(20); }
                Assert.True(downloader.IsCanceled());
                Assert.False(downloader.WaitUntilDownloadFinished().MoveNext());
                Assert.False(File.Exists(destination) || File.Exists(destination + "tmp"));
            }
        }

        [Theory]
        [InlineData("MireVideo", "bars-1080p.mp4", false, true)]
        [InlineData("MireVideo", "bars-1080p.mp4", true, false)]
        [InlineData("MireVideo", "gone.mp4", false, false)]
        [InlineData("Trinnov", "demo-surround.mp4", true, false)]
        [InlineData("Trinnov", "gone.mp4", false, false)]
        public void CleanUpDeletesStaleAndUnknownFiles(string area, string name, bool older, bool kept)
        {
            using (var app = new AppHarness())
            {
                var file = Common + area + "/" + name;
                Directory.CreateDirectory(Common + area);
                File.WriteAllText(file, "video");
                if (older) File.SetCreationTimeUtc(file, new DateTime(2023, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                var step = (IAuthStep)Activator.CreateInstance(typeof(AuthSequence).Assembly.GetType("Assets.Scripts.Business.Auth.Steps." + area + "ClearCacheAuthStep"), true);
                var done = false;

                app.Root.StartCoroutine(Run(step.DoWork(new AuthSequenceContext(RenvetecBusiness.Instance.Configuration)), () => done = true));

                app.Until(() => done, "the clean-up");
                Assert.Equal(kept, File.Exists(file));
            }
        }

        private static IEnumerator Run(IEnumerator work, Action then)
        {
            yield return work;
            then();
        }
    }
}
