/*
 * End-to-end xUnit tests drive the app through an AppHarness by key presses and check the movie
 * synopsis page, playback started from it, and the in-app video player. Start writes a stored
 * configuration, reloads the server and points The Long Road at a video generated with ffmpeg,
 * then runs an optional per-test setup. OpenMovies, OpenSynopsis and UntilSynopsis reach the page
 * and wait until it has faded in, scanned the file and shown its logos. Tests then press keys and
 * assert on the screen text, the requests the server received, the device's played videos and TV
 * systems, and components read through the controller singleton.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Renvetec.Api.Common;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Synopsis page, playback from it (native and remote) and the in-app video player, by keys.</summary>
    public class SynopsisTests
    {
        /// <summary>
        /// Server ids of the three movies. From the synopsis of The Long Road, Right goes to Blue
        /// Harbour; from the movie tiles, two Rights reach Night Train.
        /// </summary>
        private static readonly Guid LongRoad = new Guid("30000000-0000-0000-0000-000000000001");
        private static readonly Guid BlueHarbour = new Guid("30000000-0000-0000-0000-000000000002");
        private static readonly Guid NightTrain = new Guid("30000000-0000-0000-0000-000000000003");
        /// <summary>
        /// Outside the temp folder, so every test that writes it deletes it again in its finally
        /// block.
        /// </summary>
        private const string DirectOutputFile = "/sdcard/Android/data/com.elvenix.global/directOutputConfiguration.xml";

        // MenuTests' stored configuration, with automatic seen state and the next episode on.
        private static readonly string Configuration = MenuTests.Configuration.Replace("\"Theme\":", "\"SeenStateAuto\":true,\"NextEpisode\":true,\"Theme\":");

        /// <summary>A video made by ffmpeg (1080p at 23.976 fps, or a small one at 25 fps for the in-app player).</summary>
        private static string MakeVideo(string name, int seconds = 1, bool small = false)
        {
            // Files are cached by name in one shared temp folder and generated only when missing,
            // so a later call with the same name but other arguments gets the first file. Waiting
            // for ffmpeg to exit makes sure the file is complete before its path is returned. The
            // default is 1920x1080 at 24000/1001 = 23.976 fps, the values the first test expects
            // in SetTechnicalInfo.
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "synopsis-tests")).FullName, name);
            if (!File.Exists(path))
                Process.Start(new ProcessStartInfo("ffmpeg", "-v quiet -y -f lavfi -i color=black:s=" + (small ? "64x36:r=25" : "1920x1080:r=24000/1001")
                    + " -t " + seconds + " -c:v libx264 -preset ultrafast \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
            return path;
        }

        /// <summary>Direct output on: the TV system follows the video, AUTO (0) after it.</summary>
        private static void DirectOutputOn()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DirectOutputFile));
            // The value 0 is the TV system the player is put back to after playback, as the {18,
            // 0} asserts check.
            File.WriteAllText(DirectOutputFile, "<DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>true</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>0</ForceResolutionValue></DirectOutputConfiguration>");
        }

        /// <summary>The device with the stored configuration, the Long Road's file on this machine.</summary>
        private static AppHarness Start(Action<DeviceStandIn.Device> setUp = null, string configuration = null)
        {
            // Generated before the harness starts, because the setup lambda runs inside the
            // harness and only needs the path.
            var video = MakeVideo("long-road.mkv");
            return new AppHarness(d =>
            {
                d.Packages["com.elvenix.zappitiservice"] = "9.0.0";
                Directory.CreateDirectory(AppHarness.DataFolder);
                // The configuration falls back to the field's default. The server is reloaded
                // first, then the Path is set, then the caller's setUp runs, so a setUp can
                // override The Long Road's Path, as the folder test does.
                File.WriteAllText(AppHarness.DataFolder + "/configuration.dat", configuration ?? Configuration);
                AppHarness.Server.Reload();
                AppHarness.Server.SetMediaField(LongRoad, "Path", video);
                if (setUp != null) setUp(d);
            });
        }

        /// <summary>Signed in behind the licence check; Return on Movies, then on the focused tile.</summary>
        private static void OpenMovies(AppHarness app)
        {
            // After signing in, focus is on Movies, so one Return opens it, and Night Train
            // appearing shows the tiles are loaded.
            MenuTests.SignIn(app);
            app.UntilShown("TV Shows");
            app.Press(KeyCode.Return);
            app.UntilShown("Night Train");
        }

        private static Assets.Scripts.Components.Synopsis.SynopsisComponent OpenSynopsis(AppHarness app)
        {
            OpenMovies(app);
            // Return on the focused first tile opens The Long Road.
            app.Press(KeyCode.Return);
            return UntilSynopsis(app, null);
        }

        /// <summary>
        /// Passing the previous synopsis makes the wait skip the page already shown, so after Right
        /// or Left it returns only a new one. The comparison is by reference. A second wait covers
        /// the media scan and the logos, which finish after the fade-in.
        /// </summary>
        private static Assets.Scripts.Components.Synopsis.SynopsisComponent UntilSynopsis(AppHarness app, object previous)
        {
            app.Until(() => RenvetecController.Instance.CurrentSynopsis != null && RenvetecController.Instance.CurrentSynopsis != previous
                && RenvetecController.Instance.CurrentSynopsis.IsFadeInCompleted, "the synopsis");
            var synopsis = RenvetecController.Instance.CurrentSynopsis;
            app.Until(() => !synopsis.IsMediaInfoInProgress && synopsis.IsShowLogoCompleted, "the scan and logos");
            return synopsis;
        }

        private static string Subtitles(Assets.Scripts.Components.Synopsis.SynopsisComponent synopsis)
        {
            var text = synopsis.SubtitlesPanel.GetComponentInChildren<UnityEngine.UI.Text>();
            // Null while the subtitles text is hidden, so a polling Until keeps waiting instead of
            // matching an empty label.
            return text.isActiveAndEnabled ? text.text : null;
        }

        [Fact]
        public void OpeningAMovieShowsItsDetailsSyncsItsScanAndItsHelpOnce()
        {
            // Unlike the other tests, this configuration does not mark HelpLeftRightButton as
            // done, so the left/right help shows here.
            using (var app = Start(null, Configuration))
            {
                OpenSynopsis(app);

                app.UntilShown("Previous and next");
                Assert.Contains("THE LONG ROAD", app.Screen);
                Assert.Contains("Carl Director", app.Screen);
                Assert.Contains("1h42", app.Screen);
                // Single() also fails if the technical info was sent more than once.
                var sent = AppHarness.Server.Received("SetTechnicalInfo").Single();
                Assert.Contains("\"Width\":\"1920\"", sent);
                Assert.Contains("\"VideoFramerate\":\"23.976\"", sent);

                // A key ends the help, once: it is marked done.
                app.Press(KeyCode.DownArrow);
                app.Until(() => !app.Screen.Contains("Previous and next"), "the help to end");
                // Stored as done, so the help will not show again.
                Assert.True(Assets.Scripts.Business.RenvetecBusiness.Instance.Configuration.IsSequenceDone("HelpLeftRightButton"));
            }
        }

        // Downloaded now, or cached by an earlier run (this run never checked it).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OpeningAMovieWithAnimatedBackgroundsDownloadsCachesAndPlaysItsVideo(bool cachedBefore)
        {
            // The cache path the background manager is expected to play from, whether the file was
            // downloaded now or copied in beforehand.
            var cached = Path.Combine(AppHarness.DataFolder, "AnimatedBackgrounds", "bg-long-road.mp4");
            // With cachedBefore, the server's file is copied into the cache before the app starts,
            // overwriting any copy left by an earlier run.
            using (var app = Start(d => { if (cachedBefore) File.Copy(Path.Combine(ServerStandIn.Server.DefaultDataFolder, "animated-backgrounds", "bg-long-road.mp4"), Directory.CreateDirectory(Path.GetDirectoryName(cached)).FullName + "/bg-long-road.mp4", true); },
                Configuration.Replace("\"Theme\":", "\"IsAnimatedBackgroundEnabledByDefault\":true,\"Theme\":")))
            {
                OpenSynopsis(app);
                var background = RenvetecController.Instance.BackgroundManager;
                app.Until(() => background.CurrentPlayingVideoPath == cached, "the animated background");

                // Byte equality proves the cached copy is the server's file and not a partial
                // download.
                Assert.Equal(File.ReadAllBytes(Path.Combine(ServerStandIn.Server.DefaultDataFolder, "animated-backgrounds", "bg-long-road.mp4")), File.ReadAllBytes(cached));
                // Played with the file's own length (one second): playing still, or played to its end.
                app.Until(() => background.VideoPlayer.isPrepared && (background.VideoPlayer.isPlaying || background.VideoPlayer.frame > 0), "the background video");
                // Compared to two decimal places against the one-second file.
                Assert.Equal(1.0, background.VideoPlayer.length, 2);
            }
        }

        [Fact]
        public void RightAndLeftShowTheNeighboursWithTheirLogosAndTheSubtitlesBesideTheFile()
        {
            // A fresh folder per run, so the two .srt files are the only subtitles beside the
            // video and the finally block can delete them all.
            var harbour = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "synopsis-" + Guid.NewGuid().ToString("N"))).FullName, "blue-harbour.mp4");
            File.Copy(MakeVideo("long-road.mkv"), harbour, true);
            // ChangeExtension turns blue-harbour.mp4 into blue-harbour.de.srt, the
            // language-suffixed name the synopsis reports as DE.
            File.WriteAllText(Path.ChangeExtension(harbour, ".de.srt"), "1\n00:00:00,000 --> 00:00:01,000\nHallo\n");
            File.WriteAllText(Path.ChangeExtension(harbour, ".es.srt"), "1\n00:00:00,000 --> 00:00:01,000\nHola\n");
            try
            {
                // HelpLeftRightButton is marked done here so the help does not take the first
                // arrow key.
                using (var app = Start(d => AppHarness.Server.SetMediaField(BlueHarbour, "Path", harbour), Configuration.Replace("\"NewMenuInfo\":true", "\"NewMenuInfo\":true,\"HelpLeftRightButton\":true")))
                {
                    var first = OpenSynopsis(app);

                    app.Press(KeyCode.RightArrow);
                    var next = UntilSynopsis(app, first);
                    // The scan ran (the server had no technical info of the file): the subtitles beside it stay.
                    app.Until(() => Subtitles(next) == "DE, ES", "the subtitles beside the file");
                    Assert.Equal(BlueHarbour, next.Media.Id);
                    Assert.Contains("BLUE HARBOUR", app.Screen);
                    // The sprite names are compared in order, so the logo order is part of the
                    // test.
                    app.Until(() => next.IsShowLogoCompleted && "16-9,dolby-truehd,8,mp4,hevc,24,2160p,hdr10" == string.Join(",", next.LogoContainer.GetComponentsInChildren<Assets.Scripts.Components.UI.LogoComponent>()
                        .Select(l => l.LogoImage.GetComponentInChildren<UnityEngine.UI.Image>().sprite.name)), "the logos");

                    app.Press(KeyCode.LeftArrow);
                    var back = UntilSynopsis(app, next);
                    Assert.Equal(LongRoad, back.Media.Id);
                    Assert.Contains("THE LONG ROAD", app.Screen);
                }
            }
            finally
            {
                // Deleted even when an assert fails, since each run makes a new folder.
                Directory.Delete(Path.GetDirectoryName(harbour), true);
            }
        }

        [Fact]
        public void AnEpisodeShowsItsSeasonAndNumber()
        {
            // From the menu, Right then Return opens TV Shows, and each Return goes one level
            // deeper: the show, Season 1, then the episode.
            using (var app = Start(null, Configuration.Replace("\"NewMenuInfo\":true", "\"NewMenuInfo\":true,\"HelpLeftRightButton\":true")))
            {
                MenuTests.SignIn(app);
                app.UntilShown("TV Shows");
                app.Press(KeyCode.RightArrow);
                app.Press(KeyCode.Return);
                app.UntilShown("Example Show");
                app.Press(KeyCode.Return);
                app.UntilShown("Season 1");
                app.Press(KeyCode.Return);
                app.UntilShown("Second Step");
                app.Press(KeyCode.Return);
                UntilSynopsis(app, null);

                Assert.Contains("EXAMPLE SHOW", app.Screen);
                Assert.Contains("Season 1", app.Screen);
                Assert.Contains("1 : Pilot", app.Screen);
                // Fails if a format placeholder was left unfilled in the episode text.
                Assert.DoesNotContain("{0}", app.Screen);
            }
        }

        [Fact]
        public void ThePlayKeyPlaysOnThePlayerInTheVideosTvSystemAndRestoresIt()
        {
            DirectOutputOn();
            var errors = 0;
            // Counts only log entries at the Exception level.
            Action<string, string> count = (level, text) => { if (level == "Exception") errors++; };
            try
            {
                // The bookmark half-way through makes the player return normally after playback.
                using (var app = Start(d => d.Bookmarks[MakeVideo("long-road.mkv")] = "3000|6000", Configuration.Replace("\"NewMenuInfo\":true", "\"NewMenuInfo\":true,\"HelpLeftRightButton\":true")))
                {
                    var synopsis = OpenSynopsis(app);
                    // Subscribed only once the synopsis is open, so errors from start-up and
                    // navigation are not counted.
                    UnityEngine.Debug.HostLogReceived += count;

                    app.Press(KeyCode.Space);
                    // Both the play call and the closed overlay are awaited before stepping on.
                    app.Until(() => app.Device.VideosPlayed.Count == 1 && synopsis.OverSyno == null, "the playback");
                    // Ten steps of 0.05 s give half a second for the TV system to be put back
                    // after playback.
                    for (var i = 0; i < 10; i++) app.Device.Step(0.05f);

                    Assert.Equal("PlayVideo " + MakeVideo("long-road.mkv") + " [arg1=False;arg2=\"local\"]", app.Device.VideosPlayed.Single().ToString());
                    // The TV system is changed once for the video and then restored to 0.
                    Assert.Equal(new[] { 18, 0 }, app.Device.TvSystemsSet);
                    // The play overlay runs no blank synopsis of its own.
                    Assert.Equal(0, errors);
                }
            }
            finally
            {
                // Removing a handler that was never added, when the test failed before
                // subscribing, does nothing.
                UnityEngine.Debug.HostLogReceived -= count;
                // File.Delete does not throw when the file is already gone.
                File.Delete(DirectOutputFile);
            }
        }

        // A Blu-ray folder (Escape on the menu question) or a folder with no disc in it: nothing
        // plays, the overlay closes and the TV system is put back.
        [Theory]
        [InlineData("BDMV")]
        [InlineData("")]
        public void AFolderThatPlaysNothingClosesTheOverlayAndRestoresTheTvSystem(string disc)
        {
            var folder = Path.Combine(Path.GetTempPath(), "synopsis-" + Guid.NewGuid().ToString("N"));
            // With an empty disc, Path.Combine returns the folder itself, so the folder is left
            // empty.
            Directory.CreateDirectory(Path.Combine(folder, disc));
            DirectOutputOn();
            try
            {
                // Technical info is put on the server for the folder, since a folder cannot be
                // scanned like a video file.
                using (var app = Start(d => { AppHarness.Server.SetMediaField(LongRoad, "Path", folder); AppHarness.Server.SetMediaField(LongRoad, "TrueTechnicalInfo", new { Width = "1920", Height = "1080", VideoFramerate = "23.976" }); },
                    Configuration.Replace("\"NewMenuInfo\":true", "\"NewMenuInfo\":true,\"HelpLeftRightButton\":true")))
                {
                    var synopsis = OpenSynopsis(app);
                    app.Press(KeyCode.Space);
                    // Only the Blu-ray folder asks about the disc menu. The empty folder closes
                    // the overlay without a question.
                    if (disc != "")
                    {
                        app.UntilShown("Blu-ray menu");
                        app.Press(KeyCode.Escape);
                    }
                    app.Until(() => synopsis.OverSyno == null, "the overlay to close");

                    Assert.Empty(app.Device.VideosPlayed);
                    // The TV system is set and restored even though nothing played.
                    Assert.Equal(new[] { 18, 0 }, app.Device.TvSystemsSet);
                }
            }
            finally
            {
                File.Delete(DirectOutputFile);
                Directory.Delete(folder, true);
            }
        }

        // Seen state and next title from the player's bookmark ("position|duration").
        [Theory]
        [InlineData("5700|6000", SeenState.Seen, true)]     // 95 %: watched, next title plays
        [InlineData("3000|6000", SeenState.Ongoing, false)] // 50 %: started
        [InlineData("300|6000", SeenState.Regular, false)]  // 5 %: unchanged
        [InlineData("", SeenState.Regular, false)]          // no bookmark: unchanged
        [InlineData("5700|6000", SeenState.Seen, false, false)] // next episode off: watched, nothing follows
        public void TheBookmarkDecidesTheSeenStateAndTheNextTitle(string bookmark, SeenState stored, bool nextPlayed, bool nextEpisode = true)
        {
            var configuration = Configuration.Replace("\"NewMenuInfo\":true", "\"NewMenuInfo\":true,\"HelpLeftRightButton\":true");
            // The stored configuration has NextEpisode on, so only the last case turns it off.
            using (var app = Start(d => d.Bookmarks[MakeVideo("long-road.mkv")] = bookmark, nextEpisode ? configuration : configuration.Replace("\"NextEpisode\":true", "\"NextEpisode\":false")))
            {
                var synopsis = OpenSynopsis(app);

                app.Press(KeyCode.Space);
                app.Until(() => app.Device.VideosPlayed.Count == 1 && synopsis.OverSyno == null, "the playback");
                // Forty steps of 0.05 s give two seconds for the seen state to be sent and the
                // next title to be requested. For example, 5700|6000 is 95 % and gives Seen, while
                // 300|6000 is 5 % and leaves Regular.
                for (var i = 0; i < 40; i++) app.Device.Step(0.05f);

                // The server stores the state as a number, so it is cast through int to the enum.
                Assert.Equal(stored, (SeenState)(int)AppHarness.Server.FindMedia(LongRoad)["SeenState"]);
                // Whether the next title played is judged by a GetMedia request naming Blue
                // Harbour.
                Assert.Equal(nextPlayed, AppHarness.Server.Received("GetMedia").Any(r => r.Contains(BlueHarbour.ToString())));
            }
        }

        // On a device that is not a player (behind the device check, as behind the licence check),
        // the play key plays on the player found on the network (here this machine: the program's
        // own remote-control API gets StartVideo); with none found, the virtual remote shows.
        [Theory]
        [InlineData(null)]
        [InlineData("Living room|Z10")]
        public void OnADeviceThatIsNotAPlayerThePlayKeyPlaysOnAPlayerOfTheNetworkOrShowsTheVirtualRemote(string networkPlayer)
        {
            // A user stored by an earlier run: the player's API serves the user this run signs in.
            using (var app = Start(d => { d.IsRenvetecPlayer = false; d.NetworkPlayer = networkPlayer; }, Configuration.Replace("\"NewMenuInfo\":true", "\"NewMenuInfo\":true,\"HelpLeftRightButton\":true")
                .Replace("\"Ip\"", "\"AuthKey\":\"" + Guid.NewGuid() + "\",\"Ip\"")))
            {
                // On a device that is not a player, the app first stops on the device check.
                // Destroying it and starting the application again goes past the check, as the
                // comment above says.
                app.Until(() => app.Root.CurrentApplication is BadDeviceController, "the device check");
                UnityEngine.Object.Destroy(app.Root.CurrentApplication.gameObject);
                app.Root.StartApplication();
                app.UntilShown("Update the player");
                // Down then Return passes the update prompt.
                app.Press(KeyCode.DownArrow);
                app.Press(KeyCode.Return);
                app.UntilShown("TV Shows");
                app.Press(KeyCode.Return);
                app.UntilShown("Night Train");
                app.Press(KeyCode.Return);
                var synopsis = UntilSynopsis(app, null);

                app.Press(KeyCode.Space);

                if (networkPlayer != null)
                {
                    // The player found on the network is this machine, so the video shows up on
                    // the same device's played list.
                    app.Until(() => app.Device.VideosPlayed.Count == 1, "the video on the player found");
                    Assert.EndsWith("long-road.mkv", app.Device.VideosPlayed[0].Path);
                    Assert.DoesNotContain("No player found.", app.Screen);
                    Assert.False(RenvetecController.Instance.VirtualRemote.isActiveAndEnabled);
                    // Returning here keeps the no-player asserts below for the null case only.
                    return;
                }
                app.UntilShown("No player found.");
                app.Until(() => synopsis.OverSyno == null, "the overlay to close");
                Assert.True(RenvetecController.Instance.VirtualRemote.isActiveAndEnabled);
                Assert.Empty(app.Device.VideosPlayed);
            }
        }

        // A bonus video opens in the in-app player over the menu: its real length, pause, a minute
        // forward, Escape back to the menu; a missing one says so.
        [Fact]
        public void ABonusVideoPlaysInTheApplicationPausesSeeksAndClosesAndAMissingOneIsTold()
        {
            // 150 seconds long at 64x36 and 25 fps, so the in-app player opens it quickly and the
            // minute seek lands well inside it.
            var bonus = MakeVideo("night-train-bonus.mp4", 150, true);
            using (var app = Start(d =>
            {
                // Both buttons are made bonus videos: Night Train with a real file, Blue Harbour
                // with a path that does not exist.
                AppHarness.Server.SetButtonField(NightTrain, "Type", (int)ButtonType.BonusVideo);
                AppHarness.Server.SetMediaField(NightTrain, "Path", bonus);
                AppHarness.Server.SetButtonField(BlueHarbour, "Type", (int)ButtonType.BonusVideo);
                AppHarness.Server.SetMediaField(BlueHarbour, "Path", "/storage/bonus/missing.mp4");
            }))
            {
                OpenMovies(app);
                // Two Rights from The Long Road reach Night Train.
                app.Press(KeyCode.RightArrow);
                app.Press(KeyCode.RightArrow);
                app.Press(KeyCode.Return);

                app.Until(() => app.Find<VideoControlComponent>() != null && app.Find<VideoControlComponent>().VideoPlayerToControl.IsPlaying, "the bonus video");
                var player = app.Find<VideoControlComponent>();
                // Checked to within one second of the generated length.
                Assert.Equal(150, player.VideoPlayerToControl.LengthInSeconds, 1);
                Assert.DoesNotContain("The Long Road", app.Screen);
                app.Press(KeyCode.Space);
                // Checked straight after the key, with no wait, so the pause must take effect on
                // the press.
                Assert.False(player.VideoPlayerToControl.IsPlaying);
                app.Press(KeyCode.RightArrow);
                // The controls come back with the key: the title, a minute played, 1:30 left.
                app.UntilShown("01:30");
                // A minute forward from about 0:00 gives 01:00 played, and 150 − 60 = 90 s, shown
                // as 01:30 left.
                Assert.Contains("Night Train\n01:00\n01:30", app.Screen);

                // Taken before Escape, because the player and its components are gone afterwards.
                var texture = player.VideoPlayerToControl.GetComponentInChildren<UnityEngine.Video.VideoPlayer>().targetTexture;
                app.Press(KeyCode.Escape);
                app.UntilShown("The Long Road");
                Assert.Null(app.Find<VideoControlComponent>());
                // Compared with == and not Assert.Null, because Unity's overloaded equality treats
                // a destroyed object as null.
                Assert.True(texture == null, "the render texture is released");

                // Left from Night Train reaches Blue Harbour, whose path is missing.
                app.Press(KeyCode.LeftArrow);
                app.Press(KeyCode.Return);
                app.UntilShown("The media cannot be found: /storage/bonus/missing.mp4");
                app.Press(KeyCode.Escape);
                app.UntilShown("The Long Road");
            }
        }
    }
}
