using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.Synopsis;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    /// <summary>Synopsis page, playback from it (native and remote) and the in-app video player.</summary>
    public class SynopsisTests
    {
        private static readonly Guid LongRoad = new Guid("30000000-0000-0000-0000-000000000001");
        private static readonly Guid BlueHarbour = new Guid("30000000-0000-0000-0000-000000000002");
        private static readonly Guid MoviesMenu = new Guid("20000000-0000-0000-0000-000000000001");
        private const string DirectOutputFile = "/sdcard/Android/data/com.elvenix.global/directOutputConfiguration.xml";

        /// <summary>A one-second 1080p video at 23.976 fps, made by ffmpeg.</summary>
        private static string MakeVideo()
        {
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "synopsis-tests")).FullName, "long-road.mkv");
            if (!File.Exists(path))
                Process.Start(new ProcessStartInfo("ffmpeg", "-v quiet -y -f lavfi -i color=black:s=1920x1080:r=24000/1001 -t 1 -c:v libx264 -preset ultrafast \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
            return path;
        }

        /// <summary>The Long Road's file on this machine, the player's bookmark for it, the app started.</summary>
        private static AppHarness Start(string bookmark = null, Action server = null)
        {
            var video = MakeVideo();
            return new AppHarness(d =>
            {
                AppHarness.Server.Reload();
                AppHarness.Server.SetMediaField(LongRoad, "Path", video);
                if (bookmark != null) d.Bookmarks[video] = bookmark;
                if (server != null) server();
            });
        }

        /// <summary>Behind the licence check (started as the check would), the movies menu, then the movie's synopsis.</summary>
        private static SynopsisComponent OpenSynopsis(AppHarness app, bool animatedBackgrounds = false, bool signedIn = false)
        {
            app.Until(() => app.Root.FirstPing, "the first internet check");
            // A player set up for the media server stand-in, with the server's settings.
            RenvetecBusiness.Instance.Configuration.Ip = "127.0.0.1";
            RenvetecBusiness.Instance.Configuration.Port = 8585;
            RenvetecBusiness.Instance.Settings = JsonFx.Json.JsonReader.Deserialize<Renvetec.Api.Common.Models.Settings>(
                File.ReadAllText(Path.Combine(ServerStandIn.Server.DefaultDataFolder, "settings.json")));
            RenvetecBusiness.Instance.Settings.IsAnimatedBackgroundEnabledByDefault = animatedBackgrounds;
            if (signedIn)
            {
                // A stored user who saw the new menus: the sign-in runs to its end.
                RenvetecBusiness.Instance.Configuration.AuthKey = Guid.NewGuid();
                RenvetecBusiness.Instance.Configuration.UpdateSequenceState("NewMenuInfo", true);
            }
            RootController.Instance.StartApplication();
            app.UntilShown("Update the player");
            app.Find<SimpleConfirmPopup>().ClickNo();
            app.Until(() => RenvetecController.Instance != null, "the media center");
            // The synopsis reads the theme that the sign-in loads.
            app.Until(() => RenvetecBusiness.Instance.ThemeSettings != null, "the theme");
            var controller = RenvetecController.Instance;
            if (signedIn) app.Until(() => controller.IsSignedIn, "the end of sign-in");
            controller.ShowMedia(new Renvetec.Api.Common.Button { Id = MoviesMenu, Type = Renvetec.Api.Common.ButtonType.Menu });
            app.Until(() => controller.LastMenuComponent != null && controller.LastMenuComponent.Menu.Id == MoviesMenu, "the movies menu");
            controller.StartCoroutine(controller.ShowMediaCoroutine(controller.LastMenuComponent.GetButton(LongRoad), "FromRight"));
            app.Until(() => controller.CurrentSynopsis != null && controller.CurrentSynopsis.IsFadeInCompleted, "the synopsis");
            var synopsis = controller.CurrentSynopsis;
            app.Until(() => !synopsis.IsMediaInfoInProgress && AppHarness.Server.Received("SetTechnicalInfo").Count > 0, "the scan");
            return synopsis;
        }

        private static void Play(AppHarness app, SynopsisComponent synopsis, int videos = 1)
        {
            synopsis.PosterButton.onClick.Invoke();
            app.Until(() => app.Device.VideosPlayed.Count >= videos && synopsis.OverSyno == null, "the playback");
        }

        [Fact]
        public void OpeningAMovieShowsItsDetailsSyncsItsScanAndClosesWithItsHelp()
        {
            using (var app = Start())
            {
                var synopsis = OpenSynopsis(app);

                app.UntilShown("Previous and next");
                Assert.Contains("THE LONG ROAD", app.Screen);
                Assert.Contains("Carl Director", app.Screen);
                Assert.Contains("1h42", app.Screen);
                var sent = AppHarness.Server.Received("SetTechnicalInfo").Single();
                Assert.Contains("\"Width\":\"1920\"", sent);
                Assert.Contains("\"VideoFramerate\":\"23.976\"", sent);

                RenvetecController.Instance.CloseSynopsis(synopsis);
                for (var i = 0; i < 5; i++) app.Device.Step(0.05f);
                Assert.DoesNotContain("Previous and next", app.Screen);
                Assert.DoesNotContain("THE LONG ROAD", app.Screen);
            }
        }

        [Fact]
        public void OpeningAMovieWithAnimatedBackgroundsDownloadsCachesAndPlaysItsVideo()
        {
            using (var app = Start())
            {
                OpenSynopsis(app, animatedBackgrounds: true);
                var cached = Path.Combine(AppHarness.DataFolder, "AnimatedBackgrounds", "bg-long-road.mp4");
                var background = RenvetecController.Instance.BackgroundManager;
                app.Until(() => background.CurrentPlayingVideoPath == cached, "the animated background");

                Assert.Equal(File.ReadAllBytes(Path.Combine(ServerStandIn.Server.DefaultDataFolder, "animated-backgrounds", "bg-long-road.mp4")), File.ReadAllBytes(cached));
                Assert.True(background.VideoPlayer.isPlaying);
            }
        }

        [Fact]
        public void LeftAndRightShowTheNeighboursWithTheirLogosAndTheSubtitlesBesideTheFile()
        {
            var harbour = Path.Combine(Path.GetDirectoryName(MakeVideo()), "blue-harbour.mp4");
            File.Copy(MakeVideo(), harbour, true);
            File.WriteAllText(Path.ChangeExtension(harbour, ".fr.srt"), "1\n00:00:00,000 --> 00:00:01,000\nBonjour\n");
            using (var app = Start(null, () =>
            {
                AppHarness.Server.SetMediaField(BlueHarbour, "Path", harbour);
                // Scanned before: no scan rewrites the subtitle panel.
                AppHarness.Server.SetMediaField(BlueHarbour, "TrueTechnicalInfo", new { VideoCodec = "hevc" });
            }))
            {
                var first = OpenSynopsis(app);

                // What the right and left keys raise on the view in focus.
                first.GetComponent<ViewComponent>().OnRight.Invoke();
                app.Until(() => RenvetecController.Instance.CurrentSynopsis != first && RenvetecController.Instance.CurrentSynopsis.IsFadeInCompleted, "the next title");
                var next = RenvetecController.Instance.CurrentSynopsis;
                var subtitles = next.SubtitlesPanel.GetComponentInChildren<UnityEngine.UI.Text>();
                app.Until(() => next.IsShowLogoCompleted && subtitles.text == "FR", "the logos and subtitles");
                Assert.Equal(BlueHarbour, next.Media.Id);
                Assert.True(subtitles.isActiveAndEnabled);
                Assert.Equal("16-9,dolby-truehd,8,mp4,hevc,24,2160p,hdr10", string.Join(",", next.LogoContainer.GetComponentsInChildren<Assets.Scripts.Components.UI.LogoComponent>()
                    .Select(l => l.LogoImage.GetComponentInChildren<UnityEngine.UI.Image>().sprite.name)));

                next.GetComponent<ViewComponent>().OnLeft.Invoke();
                app.Until(() => RenvetecController.Instance.CurrentSynopsis != next && RenvetecController.Instance.CurrentSynopsis.IsFadeInCompleted, "the previous title");
                Assert.Equal(LongRoad, RenvetecController.Instance.CurrentSynopsis.Media.Id);
                Assert.Contains("THE LONG ROAD", app.Screen);
            }
        }

        [Fact]
        public void PlayingFromTheSynopsisPlaysOnThePlayerInTheVideosTvSystemAndRestoresIt()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DirectOutputFile));
            File.WriteAllText(DirectOutputFile, "<DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>true</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>0</ForceResolutionValue></DirectOutputConfiguration>");
            try
            {
                using (var app = Start("3000|6000"))
                {
                    var synopsis = OpenSynopsis(app);

                    Play(app, synopsis);

                    Assert.Equal("PlayVideo " + MakeVideo() + " [arg1=False;arg2=\"local\"]", app.Device.VideosPlayed.Single().ToString());
                    Assert.Equal(new[] { 18, 0 }, app.Device.TvSystemsSet);
                    Assert.Single(AppHarness.Server.Received("SetSeenState"));
                }
            }
            finally
            {
                File.Delete(DirectOutputFile);
            }
        }

        [Fact]
        public void PlayingRemotelyPostsStartVideoToThePlayersApiAndShowsItsAnswer()
        {
            using (var app = Start())
            {
                // The player chosen on the virtual remote is this machine: the program's own
                // remote-control API on :8990 answers the POST, and only once signed in (else NotLogged).
                var synopsis = OpenSynopsis(app, signedIn: true);
                RenvetecBusiness.Instance.PlayType = PlayType.Remote;
                typeof(RenvetecBusiness).Assembly.GetType("Assets.Scripts.Business.RenvetecRemoteControlClient").GetProperty("Target").SetValue(null, "127.0.0.1");

                synopsis.PosterButton.onClick.Invoke();

                app.Until(() => synopsis.OverSyno != null, "the overlay");
                app.Until(() => synopsis.OverSyno == null, "the overlay to close");
                Assert.DoesNotContain("No player found.", app.Screen);
                Assert.DoesNotContain("on the player.", app.Screen);
                Assert.StartsWith("PlayVideo " + MakeVideo() + " ", app.Device.VideosPlayed.Single().ToString());
            }
        }

        // Seen state and next title from the player's bookmark ("position|duration").
        [Theory]
        [InlineData("5700|6000", true, true)]   // 95 %: watched, next title plays
        [InlineData("3000|6000", true, false)]  // 50 %: started
        [InlineData("300|6000", false, false)]  // 5 %: unchanged
        [InlineData("", false, false)]          // no bookmark: unchanged
        [InlineData("30|6000", false, false)]   // 0.5 % counts as 0 %: watched after a minute, unchanged if stopped sooner
        [InlineData("5700|6000", true, false, false)] // next episode off: watched, nothing follows
        public void TheBookmarkDecidesTheSeenStateAndTheNextTitle(string bookmark, bool seenStateSent, bool nextPlayed, bool nextEpisode = true)
        {
            using (var app = Start(bookmark))
            {
                var synopsis = OpenSynopsis(app);
                RenvetecBusiness.Instance.Settings.NextEpisode = nextEpisode;

                Play(app, synopsis);
                for (var i = 0; i < 40; i++) app.Device.Step(0.05f);

                Assert.Equal(seenStateSent, AppHarness.Server.Received("SetSeenState").Count == 1);
                Assert.Equal(nextPlayed, AppHarness.Server.Received("GetMedia").Any(r => r.Contains("30000000-0000-0000-0000-000000000002")));
            }
        }

        // The answer of the player's /StartVideo (here the program's own API), as told.
        [Theory]
        [InlineData(null, false, false, "No player found.")] // no player chosen, no answer
        [InlineData("127.0.0.1", false, false, "The video could not be started on the player.")] // NotLogged
        [InlineData("127.0.0.1", true, true, "A video is already playing on the player.")] // Exist
        public void TheRemotePlayersAnswerIsToldAndTheOverlayCloses(string target, bool signedIn, bool playing, string message)
        {
            using (var app = Start())
            {
                var synopsis = OpenSynopsis(app, signedIn: signedIn);
                RenvetecBusiness.Instance.PlayType = PlayType.Remote;
                if (playing) Assets.Scripts.Business.Services.StartVideo.StartVideoService.UiMediaPath = "/storage/movies/Night Train.mkv";
                typeof(RenvetecBusiness).Assembly.GetType("Assets.Scripts.Business.RenvetecRemoteControlClient").GetProperty("Target").SetValue(null, target);

                synopsis.PosterButton.onClick.Invoke();

                app.UntilShown(message);
                app.Until(() => synopsis.OverSyno == null, "the overlay to close");
                Assert.Empty(app.Device.VideosPlayed);
            }
        }

        // mm:ss under an hour, h:mm:ss from an hour (remaining time with a minus).
        [Theory]
        [InlineData(7200, 65, "01:05", "-1:58:55")]
        [InlineData(7200, 3725, "1:02:05", "57:55")]
        [InlineData(3600, 0, "00:00", "-1:00:00")]
        public void TheVideoPlayerFormatsItsTimes(int length, int seconds, string elapsed, string remaining)
        {
            using (var app = Start())
            {
                OpenSynopsis(app);
                VideoPlayer.HostLength = length;
                try
                {
                    var control = new GameObject("Player").AddComponent<VideoControlComponent>();
                    control.transform.SetParent(app.Root.Canvas.transform, false);
                    control.InitVideoAndPlay("Trailer", "http://127.0.0.1:8585/trailer.mp4");
                    app.Until(() => control.VideoPlayerToControl.IsPlaying, "the video");
                    app.Press(KeyCode.Space);

                    control.VideoPlayerToControl.Seek((long)(seconds * VideoPlayer.HostFrameRate));
                    app.Device.Run(0.2f, 0.05f);

                    Assert.Equal(elapsed, control.ElapsedTimeText.text);
                    Assert.Equal(remaining, control.RemainingTimeText.text);
                }
                finally
                {
                    VideoPlayer.HostLength = 60.0;
                }
            }
        }

        [Fact]
        public void TheVideoPlayerShowsTitleAndTimesAndPausesAndSeeks()
        {
            using (var app = Start())
            {
                OpenSynopsis(app);
                var control = new GameObject("Player").AddComponent<VideoControlComponent>();
                control.transform.SetParent(app.Root.Canvas.transform, false);

                control.InitVideoAndPlay("Trailer", "http://127.0.0.1:8585/trailer.mp4");
                app.Device.Run(4f, 0.05f);

                Assert.True(control.VideoPlayerToControl.IsPlaying);
                Assert.Equal("Trailer", control.VideoTitleText.text);
                Assert.Equal("00:", control.ElapsedTimeText.text.Substring(0, 3));
                app.Press(KeyCode.Space);
                Assert.False(control.VideoPlayerToControl.IsPlaying);
                app.Press(KeyCode.RightArrow);
                app.Device.Run(0.2f, 0.05f);
                Assert.Equal("01:00", control.ElapsedTimeText.text);
                Assert.Equal("00:00", control.RemainingTimeText.text);
            }
        }
    }
}
