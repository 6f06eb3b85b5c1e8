/*
 * Integration tests that drive the whole app through AppHarness: they press keys, poll until a
 * text is shown or a condition holds, and then check what the device and the server recorded. They
 * cover adding media folders from the player's drives and from network servers, the order in which
 * logins are tried, reading MediaInfo XML into codec, audio and language fields, choosing the TV
 * system from a film's frame rate, the device helper of each player model, and the screen's
 * measured size. Each test's temporary folders are kept in _folders and deleted in Dispose. The
 * direct output XML is written to a fixed path and deleted in a finally block, and the player's
 * drives are a tmpfs mount that is always unmounted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.FolderMobile;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Helpers;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.DeviceHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so _folders only ever holds the folders of the
    /// running test, and Dispose removes them when that test ends.
    /// </summary>
    public class MediaTests : IDisposable
    {
        /// <summary>
        /// Every folder made by NewFolder, so that Dispose can delete each one recursively.
        /// </summary>
        private readonly List<string> _folders = new List<string>();
        /// <summary>
        /// A fixed device path that the direct output code reads. Tests write it through
        /// DirectOutput just before it is needed and delete it in finally, so its ignored modes
        /// never carry over into a later test.
        /// </summary>
        private const string DirectOutputFile = "/sdcard/Android/data/com.elvenix.global/directOutputConfiguration.xml";
        private readonly ITestOutputHelper _output;

        public MediaTests(ITestOutputHelper output) { _output = output; }

        public void Dispose() { _folders.ForEach(k => Directory.Delete(k, true)); }

        private string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets a folder name
            // of its own, even when tests run in parallel.
            var folder = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            _folders.Add(folder);
            return folder;
        }

        /// <summary>
        /// Makes a real media file with the ffmpeg executable. "-v error" keeps only error output,
        /// "-y" overwrites an existing file, and the output path goes last, in quotes so that
        /// spaces survive. The path is returned so that a call can be written inline.
        /// </summary>
        private static string Ffmpeg(string file, string arguments)
        {
            // The output can sit deep inside the storage tree (for example
            // Films/Samples/VideoCodecs/1080p/x264), and ffmpeg does not create missing folders.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var p = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + arguments + " \"" + file + "\"") { UseShellExecute = false });
            p.WaitForExit();
            // A non-zero exit fails the test here, before any later step reads a file that is
            // missing or only half written.
            Assert.Equal(0, p.ExitCode);
            return file;
        }

        /// <summary>A stand-in for mediainfo that prints the file it is given: the firmware then answers that XML.</summary>
        private static string XmlAnswer(string folder)
        {
            var script = Path.Combine(folder, "mediainfo.sh");
            // The script prints its fourth argument, so the firmware's command line must pass the
            // file path in that position. Whatever file it names is returned as the MediaInfo
            // answer.
            File.WriteAllText(script, "#!/bin/sh\nexec cat \"$4\"\n");
            // The execute bit is needed before the device can run the script directly.
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return script;
        }

        private static T OffThread<T>(AppHarness app, Func<T> work)
        {
            // The work runs on a thread-pool thread. Until keeps stepping the app while it waits,
            // so work that depends on the app's frames can still finish. Result is read only after
            // completion; a failed task rethrows its error wrapped in an AggregateException.
            var task = Task.Run(work);
            app.Until(() => task.IsCompleted, "the worker thread");
            return task.Result;
        }

        private static void DirectOutput(bool enabled, int restoreTo, params string[] ignored)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DirectOutputFile));
            // Overwrites the whole file. enabled fills ForceResolutionBasedOnLaunchedVideo and
            // restoreTo fills ForceResolutionValue, and each ignored name becomes its own element
            // set to true. For example, DirectOutput(true, 0, "Ignore1080i") writes true, then 0,
            // then <Ignore1080i>true</Ignore1080i>.
            File.WriteAllText(DirectOutputFile, "<DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>" + (enabled ? "true" : "false")
                + "</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>" + restoreTo + "</ForceResolutionValue>"
                + string.Concat(ignored.Select(k => "<" + k + ">true</" + k + ">")) + "</DirectOutputConfiguration>");
        }

        /// <summary>The texts of the selected element, or of its row (the nearest parent showing a text).</summary>
        private static bool Selected(string text)
        {
            var selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            // Walks up from the selected object. The first level, itself or an ancestor, that has
            // any Text below it decides the answer, even when none of those texts match; farther
            // ancestors are never checked. No selection gives false.
            for (var t = selected == null ? null : selected.transform; t != null; t = t.parent)
            {
                var texts = t.GetComponentsInChildren<Text>();
                if (texts.Length > 0) return texts.Any(k => k.text == text);
            }
            return false;
        }

        private static void PressUntilSelected(AppHarness app, KeyCode key, string text)
        {
            // Each poll that finds the text unselected presses the key once, so the selection
            // moves one step per poll until the row is reached. The label names the wait.
            app.Until(() =>
            {
                if (Selected(text)) return true;
                app.Press(key);
                return false;
            }, "\"" + text + "\" selected");
        }

        private static void Type(AppHarness app, string text)
        {
            // The typed text goes to the focused field. Stepping 0.05 s lets the app take it in
            // before the next key press moves the focus.
            Input.HostType(text);
            app.Device.Step(0.05f);
        }

        /// <summary>
        /// The player's drives: a tmpfs at /mnt/media_rw; the returned end unmounts it and removes
        /// /mnt/media_rw if it was made here.
        /// </summary>
        private static Action PlayerDrives()
        {
            // Remembers whether /mnt/media_rw existed already, so that the cleanup deletes the
            // folder only when this method created it.
            var made = !Directory.Exists("/mnt/media_rw");
            Directory.CreateDirectory("/mnt/media_rw");
            // Mounting needs the right privileges. The exit code decides both the assertion below
            // and whether the cleanup unmounts.
            var mount = Process.Start("mount", "-t tmpfs tmpfs /mnt/media_rw");
            mount.WaitForExit();
            Action end = () =>
            {
                if (mount.ExitCode == 0)
                    Process.Start("umount", "-l /mnt/media_rw").WaitForExit();
                if (made)
                    Directory.Delete("/mnt/media_rw");
            };
            // When the mount fails, the cleanup runs before the assertion throws, so a folder made
            // here is removed even though the test never receives the cleanup action.
            if (mount.ExitCode != 0)
                end();
            Assert.Equal(0, mount.ExitCode);
            return end;
        }

        /// <summary>
        /// Behind the licence check, with no library folder: the sign-in opens the settings, whose
        /// media folders row opens the folder selection.
        /// </summary>
        private static AppHarness FolderSelection(Action<DeviceStandIn.Device> setUp, List<ConnectErrorEnum> ended, string credentials = "")
        {
            // Removes the library folder entry from the shared configuration, so the sign-in has
            // no folder and opens the settings. credentials is spliced in just before the
            // "SequenceStates" key, so a non-empty value must end with a comma, as every caller's
            // value does.
            var app = MenuTests.Start(MenuTests.Configuration.Replace("{\"Path\":\"/storage/movies\"}", "").Replace("\"SequenceStates\"", credentials + "\"SequenceStates\""));
            setUp(app.Device);
            app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
            // The licence check is destroyed as soon as it appears, so the sign-in goes on without
            // it.
            UnityEngine.Object.Destroy(app.Find<CheckSecurityComponent>().gameObject);
            // Each result of the authentication sequence is appended to ended, which lets a test
            // wait for the sign-in to finish.
            AuthSequence.Instance.OnSequenceEnded += ended.Add;
            app.Root.StartApplication();
            app.UntilShown("Update the player");
            // From the first screen, Down then Return opens the settings. The media folders row is
            // then selected and opened, which shows the drive list.
            app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
            app.UntilShown("Media folders");
            PressUntilSelected(app, KeyCode.DownArrow, "Media folders");
            app.Press(KeyCode.Return);
            app.UntilShown("Local Drives");
            return app;
        }

        private static string[] Rows()
        {
            var selection = RenvetecController.Instance.CanvasContextual.GetComponentInChildren<FolderSelectComponent>();
            // An empty array while the folder selection is closed, so that a Rows().Contains check
            // simply keeps waiting.
            return selection == null ? new string[0] : selection.Content.GetComponentsInChildren<Text>().Select(k => k.text).ToArray();
        }

        /// <summary>Return on the network's shared drives, then on the server NAS.</summary>
        private static void OpenTheServer(AppHarness app)
        {
            // Return opens the network's shared drives row, which must be selected at this point.
            // The server row is only looked for once the list of servers contains it.
            app.Press(KeyCode.Return);
            app.Until(() => Rows().Contains("NAS"), "the servers");
            PressUntilSelected(app, KeyCode.DownArrow, "NAS");
            app.Press(KeyCode.Return);
        }

        [Fact]
        public void WithNoLibraryFolderTheSignInOpensTheSettingsWhereFoldersOfTheDrivesAndOfAShareBehindItsLoginAreAdded()
        {
            // The firmware lists StorageRoot as every server's content, so Movies/Kids and Music
            // become the server's folders.
            var storage = NewFolder();
            Directory.CreateDirectory(storage + "/Movies/Kids");
            Directory.CreateDirectory(storage + "/Music");
            Action unmount = null;
            try
            {
                // Assigned inside the try, so the finally block unmounts only after a successful
                // mount.
                unmount = PlayerDrives();
                Directory.CreateDirectory("/mnt/media_rw/USB1/Films");
                Directory.CreateDirectory("/mnt/media_rw/USB2");
                var ended = new List<ConnectErrorEnum>();
                using (var app = FolderSelection(d =>
                {
                    d.StorageRoot = storage;
                    d.Servers.Add("NAS7");
                    // Each USB drive is written as "path|label". The second drive has an empty
                    // label, so it is shown by its path (see the UntilShown call below).
                    d.UsbDrives.Add("/mnt/media_rw/USB1|MYDISK");
                    d.UsbDrives.Add("/mnt/media_rw/USB2|");
                    // The password is stored in encrypted form, so only "secret" is accepted for
                    // bob.
                    d.SmbLogins["bob"] = CryptoHelper.Encrypt("secret", "ENCRYPTION_KEY_PLACEHOLDER");
                }, ended))
                {
                    // The player's drives.
                    app.Press(KeyCode.DownArrow);
                    app.Press(KeyCode.Return);
                    app.UntilShown("MYDISK");
                    app.UntilShown("/mnt/media_rw/USB2");
                    PressUntilSelected(app, KeyCode.DownArrow, "MYDISK");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Films");
                    app.Press(KeyCode.Return);
                    // A folder of the player, shared on the network for the server.
                    PressUntilSelected(app, KeyCode.DownArrow, "Choose this folder");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Is the folder for this player only");
                    PressUntilSelected(app, KeyCode.DownArrow, "Network");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Share this folder on the network");
                    app.Press(KeyCode.Return);
                    // Answering "Network" and confirming the share adds exactly one library
                    // folder. The firmware is asked to share the folder as "path|label".
                    app.Until(() => RenvetecBusiness.Instance.Settings.Folders.Length == 1, "the shared folder");
                    Assert.Equal(new[] { "/mnt/media_rw/USB1/Films|MYDISK" }, app.Device.FoldersShared);

                    // The servers of the network, and a device added by its address.
                    app.Until(() => RenvetecController.Instance.CanvasContextual.GetComponentInChildren<FolderSelectComponent>() == null, "the folder selection to close");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Renvetec Share Drives");
                    app.Press(KeyCode.Return);
                    app.UntilShown("NAS7");
                    PressUntilSelected(app, KeyCode.DownArrow, "Add a device");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Address");
                    // The first field takes the address and the second takes the shared folder.
                    // After confirming, the device is listed in upper case, and its credential
                    // keeps the typed shared folder.
                    Type(app, "nas-office");
                    app.Press(KeyCode.DownArrow);
                    Type(app, "Films");
                    app.Press(KeyCode.DownArrow);
                    app.Press(KeyCode.Return);
                    app.UntilShown("NAS-OFFICE");
                    Assert.Equal("Films", RenvetecBusiness.Instance.Configuration.GetCredential("nas-office").SharedFolder);

                    // The server asks for a login: a wrong password is refused, the right one lists its shares.
                    PressUntilSelected(app, KeyCode.UpArrow, "NAS7");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Password");
                    Type(app, "bob");
                    app.Press(KeyCode.DownArrow);
                    Type(app, "wrong");
                    app.Press(KeyCode.DownArrow);
                    // A refused login keeps the form open, so the next typing retries in the same
                    // fields.
                    app.Press(KeyCode.Return);
                    app.UntilShown("The login was refused.");
                    Type(app, "bob");
                    app.Press(KeyCode.DownArrow);
                    Type(app, "secret");
                    app.Press(KeyCode.DownArrow);
                    app.Press(KeyCode.Return);
                    // The accepted login lists the shares taken from StorageRoot. Return opens
                    // Movies, the selected row, and its Kids folder is then opened and chosen.
                    app.UntilShown("Music");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Kids");
                    app.Press(KeyCode.Return);
                    PressUntilSelected(app, KeyCode.DownArrow, "Choose this folder");
                    app.Press(KeyCode.Return);

                    // Back from the settings, the sign-in ends at the main menu.
                    app.Until(() => RenvetecController.Instance.CanvasContextual.GetComponentInChildren<FolderSelectComponent>() == null, "the folder selection to close");
                    // Escape leaves the settings, which ends the sign-in sequence and leads to the
                    // main menu.
                    app.Press(KeyCode.Escape);
                    app.Until(() => ended.Count > 0, "the end of sign-in");
                    app.UntilShown("TV Shows");
                    var saved = File.ReadAllText(AppHarness.DataFolder + "/configuration.dat");
                    _output.WriteLine(saved);
                    // The USB folder is saved as a network path named by its label MYDISK, and the
                    // server folder is saved as \\NAS7\Movies\Kids together with the login that
                    // opened it.
                    Assert.Equal(new[] { @"\\renvetec-player\MYDISK", @"\\NAS7\Movies\Kids" }, RenvetecBusiness.Instance.Settings.Folders.Select(k => k.Path));
                    Assert.Equal("bob", RenvetecBusiness.Instance.Settings.Folders[1].UserName);
                    // The saved text holds each backslash doubled, as JSON escapes them.
                    Assert.Contains(@"NAS7\\Movies\\Kids", saved);
                }
            }
            finally
            {
                // Runs even when an assertion failed, so the tmpfs never stays mounted after the
                // test.
                if (unmount != null)
                    unmount();
            }
        }

        [Fact]
        public void OpeningTheFolderSelectionOnAPlayerWithoutFirmwareTellsIt()
        {
            // A player whose firmware gives no display name.
            using (var app = FolderSelection(d => d.DisplayName = "", new List<ConnectErrorEnum>()))
            {
                app.UntilShown("The player firmware could not be found.");
            }
        }

        // The shares of a server: the one stored for it, else the firmware's; then the drives the
        // media server has for it (its plain folders are dropped).
        [Theory]
        [InlineData("stored", "Films, usb")]
        [InlineData("firmware", "Movies, Music, usb")]
        public void TheSharesOfAServerComeFromTheStoredShareThenTheFirmware(string source, string expected)
        {
            var storage = NewFolder();
            Directory.CreateDirectory(storage + "/Music");
            Directory.CreateDirectory(storage + "/Movies");
            // Only the "stored" case adds a credential with SharedFolder set to Films. Films does
            // not exist under storage, so its presence shows the stored share is listed without
            // any check on the disk.
            using (var app = FolderSelection(d =>
            {
                d.StorageRoot = storage;
                d.Servers.Add("NAS");
            }, new List<ConnectErrorEnum>(), source == "stored" ? "\"Credentials\":{\"NAS\":{\"SharedFolder\":\"Films\"}}," : ""))
            {
                OpenTheServer(app);

                // The wait is for "usb", which is listed last, so all the shares are present
                // before the row texts are compared in order.
                app.Until(() => Rows().Contains("usb"), "the shares");
                Assert.Equal(expected, string.Join(", ", Rows()));
            }
        }

        // Current login, stored login, guest, then empty: the first the server accepts lists the
        // shares, with no login asked.
        [Theory]
        [InlineData("bob", "c3Rvcw==", "bob")]
        [InlineData("guest", "", "guest")]
        [InlineData("", "", "")]
        public void CredentialsAreTriedStoredThenGuestThenEmpty(string acceptedUser, string acceptedPassword, string expectedUser)
        {
            var storage = NewFolder();
            Directory.CreateDirectory(storage + "/Movies");
            // The stored credential is bob with an encrypted password. Only the user in SmbLogins
            // is accepted, so each case shows how far down the order the app has to go.
            using (var app = FolderSelection(d =>
            {
                d.StorageRoot = storage;
                d.Servers.Add("NAS");
                d.SmbLogins[acceptedUser] = acceptedPassword;
            }, new List<ConnectErrorEnum>(), "\"Credentials\":{\"NAS\":{\"User\":\"bob\",\"CryptedPassword\":\"c3Rvcw==\"}},"))
            {
                OpenTheServer(app);

                app.Until(() => Rows().Contains("Movies"), "the shares");
                // The login form never opened, so every attempt was made without asking the user.
                Assert.DoesNotContain("Password", app.Screen);
                // Args[1] of the last GetSharedFolders call is the user that got the shares
                // listed. An empty user shows that the empty login was reached.
                Assert.Equal(expectedUser, app.Device.Calls.Last(k => k.Member == "GetSharedFolders").Args[1]);
            }
        }

        /// <summary>example/'s second start: the media-info test screen.</summary>
        private static RootController TestScreen()
        {
            // Builds the media-info test scene directly. The null result hands no RootController
            // back to the harness.
            Example.TestMediaInfoScene.Build();
            return null;
        }

        [Fact]
        public void TheMediaInfoTestScreenAnalysesItsSamplesOnTheNasAndPrintsTheScore()
        {
            var storage = NewFolder();
            // Sample "Testx264_1080p": 2.40:1 AVC at 24 fps without sound (all but its 13-minute runtime match).
            Ffmpeg(storage + "/Films/Samples/VideoCodecs/1080p/x264/Tears_400_x264.mp4", "-f lavfi -i testsrc=size=1920x800:rate=24 -t 1 -c:v libx264 -preset ultrafast");
            using (var app = new AppHarness(d => d.StorageRoot = storage, TestScreen))
            {
                // The screen's own request brings the language the analysis reads (a run started
                // before it fails every sample HARD).
                app.Until(() => RenvetecBusiness.Instance.Settings.Language != null, "the settings of the test screen");

                // Return starts the analysis of every sample.
                app.Press(KeyCode.Return);

                app.UntilShown("Final score");
                _output.WriteLine(app.Screen);
                Assert.Contains("Test \"Testx264_1080p\" has failed. Score : 10/11", app.Screen);
                Assert.Contains("Test \"Test_VOB\" has failed HARD. Score : 0/11", app.Screen);
                // 198 is 18 × 11, so there are eighteen samples, each scored out of 11. Only
                // Testx264_1080p scores anything (10), and the missing samples, such as the VOB
                // one, get 0.
                Assert.EndsWith("Final score : 10/198", app.Screen);
                Assert.Contains(app.Device.Calls, k => k.Member == "GetMediaInfo");
            }
        }

        private static Assets.Scripts.Helpers.AnalyseHelpers.FileInfo WorkerReads(AppHarness app, string xmlFile)
        {
            // The worker of the media-info test screen.
            app.UntilShown("Testx264_1080p");
            // The screen's own worker is used, so the calls run with the state the screen set up.
            var worker = TestMediaInfoComponent.Instance.MediaInfoWorker;
            // ComputeMediaInfo must run before GenerateFileInfo, which builds its result from the
            // answer read in the first call.
            return OffThread(app, () => { worker.ComputeMediaInfo(xmlFile); return worker.GenerateFileInfo(); });
        }

        // The firmware's MediaInfo XML: codec names from the codec hint or the format.
        [Theory]
        [InlineData("<CodecID_Hint>Microsoft</CodecID_Hint><Format>VC-1</Format>", "VC-1")]
        [InlineData("<CodecID_Hint>AVC HD</CodecID_Hint><Format>AVC</Format>", "AVC")]
        [InlineData("<CodecID_Hint>DivX 5</CodecID_Hint><Format>MPEG-4 Visual</Format>", "DivX 5")]
        [InlineData("<Format>MPEG Video</Format><Format_Version>Version 2</Format_Version>", "MPEG-2")]
        public void TheVideoCodecComesFromTheHintElseTheFormat(string fields, string codec)
        {
            var folder = NewFolder();
            // A MediaInfo document with a single video track, so Videos.Single() holds exactly the
            // tested fields.
            File.WriteAllText(folder + "/a.xml", "<Mediainfo><File><track type=\"Video\">" + fields + "</track></File></Mediainfo>");
            using (var app = new AppHarness(d => d.MediaInfoCommand = XmlAnswer(folder), TestScreen))
            {
                // The cases show the hint is used for DivX 5, while for the Microsoft and AVC HD
                // hints the format wins. MPEG Video with Format_Version "Version 2" is named
                // MPEG-2.
                Assert.Equal(codec, WorkerReads(app, folder + "/a.xml").StreamDetails.Videos.Single().Codec);
            }
        }

        [Theory]
        [InlineData("AC-3", "", "6", "Dolby Digital", "5.1")]
        [InlineData("E-AC-3", "JOC", "8", "Atmos / Dolby Digital Plus", "7.1")]
        [InlineData("MLP FBA", "16-ch", "8", "Atmos / TrueHD", "7.1")]
        [InlineData("DTS", "MA / Core", "Object Based / 8", "DTS", "Object Based / 8")]
        public void AudioFormatsAndChannelsGetTheirCommercialNames(string format, string profile, string channels, string name, string layout)
        {
            var folder = NewFolder();
            // Channel_s_ is the element name used for the channel count. An empty profile is still
            // written as an empty element.
            File.WriteAllText(folder + "/a.xml", "<Mediainfo><File><track type=\"Audio\"><Format>" + format + "</Format><Format_Profile>" + profile
                + "</Format_Profile><Channel_s_>" + channels + "</Channel_s_></track></File></Mediainfo>");
            using (var app = new AppHarness(d => d.MediaInfoCommand = XmlAnswer(folder), TestScreen))
            {
                var audio = WorkerReads(app, folder + "/a.xml").StreamDetails.Audios.Single();
                // Format and profile together give the name: AC-3 becomes Dolby Digital, while
                // E-AC-3 with JOC and MLP FBA become Atmos names. A plain count becomes a layout
                // (6 gives 5.1, 8 gives 7.1), and text that is not a number, such as "Object Based
                // / 8", is kept as given.
                Assert.Equal(name, audio.Format);
                Assert.Equal(layout, audio.Channels);
            }
        }

        // A second request from another thread while the first runs: the first gives way, and both callers go on.
        [Fact]
        public void ASecondRequestWhileTheFirstRunsReleasesBothCallers()
        {
            var folder = NewFolder();
            File.WriteAllText(folder + "/a.xml", "<Mediainfo><File><track type=\"Video\"><Format>AVC</Format></track></File></Mediainfo>");
            // TaskPolls set to 100 keeps the first request running long enough for the second one
            // to start while it is still in progress.
            using (var app = new AppHarness(d => { d.MediaInfoCommand = XmlAnswer(folder); d.TaskPolls = 100; }, TestScreen))
            {
                app.UntilShown("Testx264_1080p");
                var worker = TestMediaInfoComponent.Instance.MediaInfoWorker;
                var first = Task.Run(() => worker.ComputeMediaInfo(folder + "/a.xml"));
                // The second request starts only once the device has seen the first GetMediaInfo
                // call, so the two requests really overlap.
                app.Until(() => app.Device.Calls.Any(k => k.Member == "GetMediaInfo"), "the first request");
                var second = Task.Run(() => worker.ComputeMediaInfo(folder + "/a.xml"));
                // Only completion is checked. A request still blocked by the other would keep this
                // wait from ever succeeding.
                app.Until(() => first.IsCompleted && second.IsCompleted, "both requests");
            }
        }

        [Fact]
        public void EveryAudioAndTextTrackGivesItsLanguageAndTheFirstVideoItsHdrDepth()
        {
            var folder = NewFolder();
            // The tracks are General, Video, two Audio tracks and two Text tracks, one per line,
            // so there are several audio and text tracks to join.
            File.WriteAllText(folder + "/a.xml", "<Mediainfo><File>"
                + "<track type=\"General\"><Format>Matroska</Format></track>\n"
                + "<track type=\"Video\"><Format>HEVC</Format><Width>3840</Width><Height>2160</Height><FrameRate>23.976</FrameRate><BitDepth>10</BitDepth><Duration_String2>1 h 42 min</Duration_String2></track>\n"
                + "<track type=\"Audio\"><Format>TrueHD</Format><Language>fr</Language><Channel_s_>8</Channel_s_></track>\n"
                + "<track type=\"Audio\"><Format>AC-3</Format><Language>en</Language><Channel_s_>6</Channel_s_></track>\n"
                + "<track type=\"Text\"><Language>en</Language></track>\n<track type=\"Text\"><Language>de</Language></track>\n"
                + "</File></Mediainfo>");
            using (var app = new AppHarness(d => d.MediaInfoCommand = XmlAnswer(folder), TestScreen))
            {
                app.UntilShown("Testx264_1080p");
                app.Device.Step(0.05f);

                // Runs off the main thread through OffThread with an invariant culture, so
                // "23.976" is parsed with a dot.
                var info = OffThread(app, () => AnalyseHelper.GetInfo(folder + "/a.xml", 1, CultureInfo.InvariantCulture, FactoryMediaInfoHelper.Create()));

                Assert.Equal("HEVC", info.VideoCodec);
                Assert.Equal(10, info.VideoColorDepth);
                // 3840x2160 is classed as "uhd". BitDepth 10 gives the colour depth.
                Assert.Equal("uhd", info.VideoDefinition);
                // "1 h 42 min" becomes 60 + 42 = 102 minutes.
                Assert.Equal(102, info.Runtime);
                // The codec and channels come from the first audio track, where TrueHD with 8
                // channels gives 7.1. The languages of all tracks are upper-cased and joined with
                // ", " in track order.
                Assert.Equal("TrueHD", info.AudioCodec);
                Assert.Equal("7.1", info.AudioChannels);
                Assert.Equal("FR, EN", info.AudioLanguages);
                Assert.Equal("EN, DE", info.Subtitles);
            }
        }

        /// <summary>
        /// Behind the licence check, The Long Road (whose file is film) is played from its synopsis
        /// with the play key; ends once it plays and the TV system is restored.
        /// </summary>
        private static void PlayFromItsSynopsis(AppHarness app, string film)
        {
            // Reload restores the catalogue, and the fixed media item then gets the test file as
            // its Path, so the film plays that file.
            AppHarness.Server.Reload();
            AppHarness.Server.SetMediaField(new Guid("30000000-0000-0000-0000-000000000001"), "Path", film);
            MenuTests.SignIn(app);
            app.UntilShown("TV Shows");
            app.Press(KeyCode.Return);
            app.UntilShown("The Long Road");
            app.Press(KeyCode.Return);
            // Playing before the synopsis has faded in and finished its scan could use the
            // catalogue data instead of the scan that was sent to the server.
            app.Until(() => RenvetecController.Instance.CurrentSynopsis != null && RenvetecController.Instance.CurrentSynopsis.IsFadeInCompleted
                && !RenvetecController.Instance.CurrentSynopsis.IsMediaInfoInProgress && AppHarness.Server.Received("SetTechnicalInfo").Count > 0, "the synopsis and its scan");
            // Return closes the synopsis' help; the play key plays.
            app.Press(KeyCode.Return);
            app.Press(KeyCode.Space);

            // Two TV systems are set: the one chosen for the film, then the restore value once
            // playback ends.
            app.Until(() => app.Device.VideosPlayed.Count == 1 && app.Device.TvSystemsSet.Count == 2, "the playback");
            Assert.Equal(film, app.Device.VideosPlayed[0].Path);
        }

        // A player without the firmware's MediaInfo reads the played file through its Java plugin
        // (one video and one audio stream): the reading picks the TV system and goes to the server.
        [Fact]
        public void WithoutFirmwareMediaInfoThePlayedFileIsReadByTheJavaPlugin()
        {
            // A 2-second 1280x720 clip at 25 fps with a six-channel AC-3 sine track tagged "fre",
            // which the report shows as FR.
            var film = Ffmpeg(NewFolder() + "/film.mkv", "-f lavfi -i testsrc=size=1280x720:rate=25 -f lavfi -i sine -t 2 -c:v libx264 -preset ultrafast -c:a ac3 -ac 6 -metadata:s:a:0 language=fre");
            DirectOutput(true, 0);
            try
            {
                using (var app = MenuTests.Start())
                {
                    // Turning off the firmware's MediaInfo makes the reading go through
                    // MediaAction.
                    app.Device.MediaInfoAvailable = false;
                    PlayFromItsSynopsis(app, film);

                    Assert.Contains(app.Device.Calls, k => k.Member == "MediaAction");
                    // 25 fps at 720 is doubled to the 50 Hz system, and 0 is the restore value
                    // given to DirectOutput.
                    Assert.Equal(new[] { DirectOutputHelper.AvailableSystems["720P @ 50Hz"], 0 }, app.Device.TvSystemsSet);
                    // The last SetTechnicalInfo body is parsed as JSON, and its TechnicalInfo
                    // object holds the fields as strings.
                    var info = Newtonsoft.Json.Linq.JObject.Parse(AppHarness.Server.Received("SetTechnicalInfo").Last())["TechnicalInfo"];
                    Assert.Equal("MKV", (string)info["Container"]);
                    Assert.Equal("AVC", (string)info["VideoCodec"]);
                    Assert.Equal("1280", (string)info["Width"]);
                    Assert.Equal("720p", (string)info["VideoDefinition"]);
                    Assert.Equal("AC-3", (string)info["AudioCodec"]);
                    Assert.Equal("6", (string)info["AudioChannels"]);
                    Assert.Equal("FR", (string)info["AudioLanguages"]);
                }
            }
            finally
            {
                // Deleted even after a failure, so the next test starts with no direct output
                // configuration.
                File.Delete(DirectOutputFile);
            }
        }

        // Played from its synopsis: the file's own rate (the scan sent to the server, not the
        // catalogue's 23.976) picks the TV system, which is restored after playback.
        [Theory]
        [InlineData("24", "", 15)]
        [InlineData("25", "", 7)]
        [InlineData("25", "Ignore1080i", 9)]
        [InlineData("30000/1001", "", 17)]
        [InlineData("30000/1001", "Ignore1080i", 19)]
        public void PlayingAMoviePutsTheTvInTheSystemOfItsFrameRateThenRestoresIt(string rate, string ignored, int system)
        {
            // 30000/1001 is ffmpeg's rational form for 29.97 fps. The clip is 1920x1080 and has no
            // audio.
            var film = Ffmpeg(NewFolder() + "/film.mkv", "-f lavfi -i color=black:s=1920x1080:r=" + rate + " -t 1 -c:v libx264 -preset ultrafast");
            // ignored holds space-separated mode names. An empty string splits into an empty
            // array, which writes no ignore elements.
            DirectOutput(true, 0, ignored.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            try
            {
                using (var app = MenuTests.Start())
                {
                    PlayFromItsSynopsis(app, film);

                    // The first value is the system picked from the scanned rate, and 0 is the
                    // restore value written by DirectOutput.
                    Assert.Equal(new[] { system, 0 }, app.Device.TvSystemsSet);
                    // The firmware's MediaInfo is left available here, so the file is read without
                    // MediaAction.
                    Assert.DoesNotContain(app.Device.Calls, k => k.Member == "MediaAction");
                }
            }
            finally
            {
                File.Delete(DirectOutputFile);
            }
        }

        [Theory]
        // Film and PAL/NTSC families at 1080: film rates keep theirs, 25/29.97 go interlaced at double rate.
        [InlineData(1920, 24, 1080, "", "1080P @ 24Hz")]
        [InlineData(1920, 25, 1080, "", "1080I @ 50Hz")]
        [InlineData(1920, 25, 1080, "Ignore1080i", "1080P @ 50Hz")]
        [InlineData(1920, 29, 1080, "", "1080I @ 59Hz")]
        [InlineData(1440, 30, 1080, "", "1080P @ 60Hz")]
        [InlineData(1920, 29, 1080, "Ignore1080i", "1080P @ 59Hz")]
        [InlineData(1920, 59, 1080, "", "1080P @ 59Hz")]
        // 720: low rates doubled, film rates up to 1080.
        [InlineData(1280, 25, 720, "", "720P @ 50Hz")]
        [InlineData(1280, 24, 720, "", "1080P @ 24Hz")]
        [InlineData(1280, 60, 720, "Ignore720p", "1080P @ 60Hz")]
        // SD: NTSC then 480p, PAL then 576p, then 720.
        [InlineData(720, 29, 480, "", "NTSC")]
        [InlineData(720, 29, 480, "IgnoreNTSC", "480P")]
        [InlineData(720, 25, 576, "", "PAL")]
        [InlineData(720, 25, 576, "IgnorePAL Ignore576p", "720P @ 50Hz")]
        // 4K: 3840 keeps the rate, 4096 only at 24, ignored modes fall back.
        [InlineData(3840, 24, 2160, "", "3840x2160P @ 24Hz")]
        [InlineData(3840, 29, 2160, "", "3840x2160P @ 29Hz")]
        [InlineData(3840, 24, 2160, "Ignore3840", "1080P @ 24Hz")]
        [InlineData(4096, 24, 2160, "", "4096x2160P @ 24Hz")]
        [InlineData(4096, 25, 2160, "", "3840x2160P @ 25Hz")]
        [InlineData(4096, 24, 2160, "Ignore4096", "3840x2160P @ 24Hz")]
        // Rates outside the families, or no width: AUTO.
        [InlineData(1920, 48, 1080, "", "AUTO")]
        public void TheBestTvSystemFollowsTheFrameRateFamilyAndTheIgnoredModes(int width, int fps, int height, string ignored, string expected)
        {
            // GetBestSystem reads the ignored modes from the file written just above, so the order
            // matters.
            DirectOutput(true, 0, ignored.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));

            // For example, 1920 wide at 25 fps and 1080 high gives 1080I @ 50Hz, while with
            // Ignore1080i the same input gives 1080P @ 50Hz. A rate of 48 belongs to no family and
            // gives AUTO.
            Assert.Equal(DirectOutputHelper.AvailableSystems[expected], DirectOutputHelper.GetBestSystem(width, fps, height));
        }

        [Theory]
        [InlineData("Player4K", "Zappiti Player 4K", false, 50)]
        [InlineData("PlayerHDR", "Zappiti Player 4K HDR", true, null)]
        [InlineData("PlayerDolbyVision", "Zappiti Player Dolby Vision", true, null)]
        public void EachPlayerModelHasItsDeviceHelper(string platform, string type, bool takes4096, int? fileLimit)
        {
            // The platform name picks the model, and the display name is what OsVersion reports.
            using (var app = new AppHarness(d => { d.PlatformName = platform; d.DisplayName = "OS 2.1"; }))
            {
                // The factory is found by its full type name through reflection, and its static,
                // parameterless Create is invoked.
                var create = typeof(DeviceHelper).Assembly.GetType("Assets.Scripts.Helpers.DeviceHelpers.DeviceHelperFactory").GetMethod("Create");
                var helper = (DeviceHelper)create.Invoke(null, null);

                Assert.Equal(type, helper.DeviceType);
                Assert.Equal("OS 2.1", helper.OsVersion);
                // Only Player4K refuses 4096x2160. A width of 0 is refused by every model.
                Assert.Equal(takes4096, helper.IsPictureSupported(4096, 2160));
                Assert.False(helper.IsPictureSupported(0, 2160));
                // Only Player4K has a file limit (50); the other models have none (null).
                Assert.Equal(fileLimit, helper.FileLimit);
            }
        }

        [Fact]
        public void TheScreenIsMeasuredWithTheDpiSetAtStartUp()
        {
            // A Dolby Vision player is given 240 dpi at start-up; its 1920x1080 screen then measures 9.18 inches.
            using (var app = new AppHarness(d => d.DolbyVision = true))
            {
                // Waits for start-up, where the dpi is set, before measuring.
                app.Until(() => RootController.Instance != null, "the start");

                // The 1920x1080 diagonal is √(1920² + 1080²) ≈ 2202.9 pixels, and 2202.9 / 240 ≈
                // 9.18 inches.
                Assert.InRange(ScreenHelper.CurrentDevice.Diagonal, 9.17f, 9.19f);
                Assert.InRange(ScreenHelper.GetDpiFromResolutionAndScreenDiag(), 239.9f, 240.1f);
            }
        }
    }
}
