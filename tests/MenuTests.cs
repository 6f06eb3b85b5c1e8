/*
 * Covers sign-in and menu navigation with AppHarness. Start writes a stored configuration into the
 * data folder before the app boots. SignIn replaces the licence check by destroying it and calling
 * StartApplication, answers the update prompt, and returns the error AuthSequence ends with. Tests
 * then press keys and wait on screen text, RenvetecController state and the requests
 * AppHarness.Server received. CopyOfTheCollection and TwelveMoviesAndAFolder build changed copies
 * of the server's data folder for Server.Reload, and tests that change the server's data reload it
 * in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// xUnit's per-test output, used to dump the screen text.
        /// </summary>
        private readonly ITestOutputHelper _out;
        public MenuTests(ITestOutputHelper o) { _out = o; }

        // A device that already chose its language, saw the helps and knows the media server.
        internal const string Configuration = "{\"Configuration\":{\"LastCultureUsed\":\"en-US\",\"LastGlobalAlertIndex\":99,"
            + "\"Ip\":\"127.0.0.1\",\"Port\":8585,\"LastCollectionUsed\":\"Movies\",\"SequenceStates\":{\"RemoteHelpers\":true,\"NewMenuInfo\":true}},"
            + "\"Settings\":{\"Language\":\"en-US\",\"Theme\":\"Default\",\"MainMenuVariation\":\"Portait\",\"Folders\":[{\"Path\":\"/storage/movies\"}]}}";

        /// <summary>Starts the app, then StartApplication as the licence check would; returns how sign-in ended.</summary>
        internal static ConnectErrorEnum? SignIn(AppHarness app)
        {
            app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
            // The check's object goes before StartApplication is called, so only that call starts
            // the application.
            UnityEngine.Object.Destroy(app.Find<CheckSecurityComponent>().gameObject);
            ConnectErrorEnum? ended = null;
            // ended stays null until AuthSequence raises its end event. The wait below depends on
            // that, and the value it holds is what SignIn returns.
            AuthSequence.Instance.OnSequenceEnded += e => ended = e;
            app.Root.StartApplication();
            // The update check offers the newer version of the stand-in: No.
            app.UntilShown("Update the player");
            // Down then Return answers the prompt with its second button, No.
            app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
            app.Until(() => ended != null, "the end of sign-in");
            return ended;
        }

        internal static AppHarness Start(string configuration = Configuration, Action<DeviceStandIn.Device> setUp = null)
        {
            return new AppHarness(d =>
            {
                // Everything in this callback runs before the app starts. setUp runs last, so it
                // can change the package entry or overwrite the configuration file.
                d.Packages["com.elvenix.zappitiservice"] = "9.0.0";
                Directory.CreateDirectory(AppHarness.DataFolder);
                // The JSON is written as given. Callers change it with string Replace on
                // Configuration.
                File.WriteAllText(AppHarness.DataFolder + "/configuration.dat", configuration);
                if (setUp != null) setUp(d);
            });
        }

        [Fact]
        public void SignInEndsAtTheMainMenuWithTheCollectionsItems()
        {
            using (var app = Start())
            {
                // None means every step of sign-in succeeded.
                Assert.Equal(ConnectErrorEnum.None, SignIn(app));
                app.UntilShown("TV Shows");
                _out.WriteLine(app.Screen);
                Assert.Contains("Movies", app.Screen);
                Assert.NotNull(app.Root.MenuBar);
                // Sign-in requested both the version list and the server state.
                Assert.Contains(AppHarness.Server.ReceivedUrls(), u => u.Contains("/Version/List"));
                Assert.NotEmpty(AppHarness.Server.Received("GetState"));
                // The main menu holds the collection's two entries in this order.
                Assert.Equal(new[] { "Movies", "TV Shows" }, RenvetecController.Instance.LastMenuComponent.CurrentOrdering.Select(b => b.Text));
                // The posters come from the picture host (a blank placeholder).
                app.Until(() => AppHarness.Server.ReceivedUrls().Any(u => u.EndsWith("/pictures/200x300_100/menu-tvshows")), "the posters");
            }
        }

        [Fact]
        public void ArrowsMoveTheFocusAndReturnOpensTheTile()
        {
            using (var app = Start())
            {
                SignIn(app);
                app.UntilShown("TV Shows");
                var main = RenvetecController.Instance.LastMenuComponent;

                // The focus starts on Movies, so one Right reaches TV Shows.
                app.Press(KeyCode.RightArrow);
                Assert.Equal("TV Shows", ActorButtonComponent.LastFocused.Button.Text);
                app.Press(KeyCode.Return);

                app.UntilShown("Example Show");
                // Opening the tile replaces the main menu component.
                Assert.NotSame(main, RenvetecController.Instance.LastMenuComponent);
                Assert.DoesNotContain("Movies", app.Screen);
                Assert.Contains(AppHarness.Server.Received("Menu"), r => r.Contains("20000000-0000-0000-0000-000000000002"));
            }
        }

        [Theory]
        [InlineData("showcase")]
        [InlineData("GoogleTV")]
        public void ShowcaseSignInShowsTheModulesAsTilesAndATileOpensItsSynopsis(string variation)
        {
            var exceptions = new System.Collections.Generic.List<string>();
            // Collects the exception logs raised during the run. They are checked after the app is
            // disposed.
            Action<string, string> onLog = (level, text) => { if (level == "Exception") exceptions.Add(text); };
            UnityEngine.Debug.HostLogReceived += onLog;
            // Only the MainMenuVariation value is swapped in the configuration.
            using (var app = Start(Configuration.Replace("\"Portait\"", "\"" + variation + "\"")))
            {
                // Night Train's tile points to a media the server does not have.
                AppHarness.Server.SetButtonField(new Guid("30000000-0000-0000-0000-000000000003"), "Id", "30000000-0000-0000-0000-000000000099");
                Assert.Equal(ConnectErrorEnum.None, SignIn(app));
                app.Until(() => ShowcaseMenuComponent.Instance != null && ShowcaseMenuComponent.Instance.GetCurrentSelectedModel() != null, "the showcase");
                _out.WriteLine(app.Screen);
                Assert.True(NavigationController.Instance.IsCurrentViewShowcaseMenu());
                Assert.Same(ShowcaseMenuComponent.Instance, RenvetecController.Instance.LastMenuComponent);
                // A module an entry of the top menu (Movies, TV Shows), its items as tiles.
                var tiles = ShowcaseMenuComponent.Instance.GetComponentsInChildren<ScrollListElementShowcaseModule>();
                // Tiles are ordered by their module's sibling position, then by index within it,
                // giving the two modules' items in screen order.
                Assert.Equal(new[] { "The Long Road", "Blue Harbour", "Night Train", "Example Show" },
                    tiles.OrderBy(t => t.GetComponentInParent<ShowcaseModuleComponent>().transform.GetSiblingIndex()).ThenBy(t => t.Index).Select(t => t.DataText.text));
                Assert.Equal("The Long Road", ShowcaseMenuComponent.Instance.GetCurrentSelectedModel().Text);

                app.Press(KeyCode.DownArrow);
                // Down moves to the next module's first tile, and Up comes back.
                Assert.Equal("Example Show", ShowcaseMenuComponent.Instance.GetCurrentSelectedModel().Text);
                app.Press(KeyCode.UpArrow);
                app.Press(KeyCode.RightArrow);
                Assert.Equal("Blue Harbour", ShowcaseMenuComponent.Instance.GetCurrentSelectedModel().Text);
                app.Press(KeyCode.Return);

                app.Until(() => RenvetecController.Instance.CurrentSynopsis != null, "the synopsis");
                Assert.Equal("Blue Harbour", RenvetecController.Instance.CurrentSynopsis.Button.Text);

                // Escape closes it, back on the tile it left.
                app.Until(() => RenvetecController.Instance.CurrentSynopsis.IsFadeInCompleted, "the synopsis shown");
                app.Press(KeyCode.Escape);
                app.Until(() => RenvetecController.Instance.CurrentSynopsis == null && NavigationController.Instance.IsCurrentViewShowcaseMenu(), "the showcase");
                app.Press(KeyCode.RightArrow);
                Assert.Equal("Night Train", ShowcaseMenuComponent.Instance.GetCurrentSelectedModel().Text);

                // A tile whose media is missing says so and keeps the focus: Left gives its neighbour.
                app.Press(KeyCode.Return);
                app.UntilShown("The media cannot be found: Night Train");
                // The failure leaves the controller idle and the showcase focused on the same
                // tile.
                app.Until(() => RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle, "the failure");
                app.Press(KeyCode.LeftArrow);
                Assert.Equal("Blue Harbour", ShowcaseMenuComponent.Instance.GetCurrentSelectedModel().Text);
            }
            UnityEngine.Debug.HostLogReceived -= onLog;
            // No NullReferenceException was logged during the run, including on the missing-media
            // path.
            Assert.DoesNotContain(exceptions, e => e.StartsWith("System.NullReferenceException"));
        }

        [Fact]
        public void InChildModeOpeningAMovieTilePlaysIt()
        {
            // The Long Road's file on this machine, for the scan the synopsis runs before playing.
            var video = Path.Combine(Path.GetTempPath(), "menu-tests-long-road.mkv");
            // The video is made once in the temp folder by an external process and reused on later
            // runs.
            if (!File.Exists(video))
                Process.Start(new ProcessStartInfo("ffmpeg", "-v quiet -y -f lavfi -i color=black:s=1280x720:r=24 -t 1 -c:v libx264 -preset ultrafast \"" + video + "\"") { UseShellExecute = false }).WaitForExit();
            try
            {
                // Inserts a PIN code and active parental control before SequenceStates in the
                // configuration JSON.
                using (var app = Start(Configuration.Replace("\"SequenceStates\"", "\"ParentalControlPinCode\":\"1234\",\"ParentalControlActive\":true,\"SequenceStates\"")))
                {
                    // Reloads first, so the Path change applies to a fresh collection.
                    AppHarness.Server.Reload();
                    // The media's Path points at the generated file, which the scan before playing
                    // needs.
                    AppHarness.Server.SetMediaField(new Guid("30000000-0000-0000-0000-000000000001"), "Path", video);
                    SignIn(app);
                    app.UntilShown("TV Shows");
                    app.Press(KeyCode.Return);

                    // Only the movies allowed for children; the first one plays at once.
                    app.UntilShown("Night Train");
                    // With parental control active, Blue Harbour is left out of the movies.
                    Assert.DoesNotContain("Blue Harbour", app.Screen);
                    app.Press(KeyCode.Return);

                    app.UntilShown("THE LONG ROAD");
                    app.Until(() => app.Device.VideosPlayed.Count == 1, "the playback");
                    // Exactly one playback, of the generated file's path.
                    Assert.Equal(video, app.Device.VideosPlayed[0].Path);
                }
            }
            finally { AppHarness.Server.Reload(); }
        }

        [Fact]
        public void AFailingStepStopsSignInWithItsError()
        {
            using (var app = Start())
            {
                // Settings without a folder list: the folder step fails on them.
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
                // Folders is cleared after the app has loaded its settings but before sign-in
                // starts.
                RenvetecBusiness.Instance.Settings.Folders = null;

                Assert.Equal(ConnectErrorEnum.Failed, SignIn(app));
                // Twenty more frames make sure nothing continues after the failure.
                for (var i = 0; i < 20; i++) app.Device.Step(0.05f);

                Assert.Equal(ConnectErrorEnum.Failed, AuthSequence.Instance.Context.CurrentConnectError);
                // The failed step stopped the sequence before any menu was built or any state or
                // menu request was sent.
                Assert.Null(RenvetecController.Instance.LastMenuComponent);
                Assert.Empty(AppHarness.Server.Received("GetState"));
                Assert.Empty(AppHarness.Server.Received("Menu"));
            }
        }

        /// <summary>The stand-in's collection, its movies 12 and a folder the server does not have; the folder path.</summary>
        internal static string TwelveMoviesAndAFolder()
        {
            return CopyOfTheCollection("menu-tests-collection", menus =>
            {
                // menus[1] holds the movies' buttons. Its three existing movies plus nine added
                // here make twelve.
                var movies = (Newtonsoft.Json.Linq.JArray)menus[1]["Buttons"];
                // i.ToString("00") pads to two digits, so i = 4 gives the text "Movie 04" and an
                // id ending in 0104, up to "Movie 12".
                for (var i = 4; i <= 12; i++)
                    movies.Add(Newtonsoft.Json.Linq.JObject.FromObject(new { Id = "30000000-0000-0000-0000-0000000001" + i.ToString("00"), Type = 1, Text = "Movie " + i.ToString("00"), Icon = "poster-movie-" + i.ToString("00") }));
                // Appended after the twelve movies, so it becomes the thirteenth tile.
                movies.Add(Newtonsoft.Json.Linq.JObject.FromObject(new { Id = "40000000-0000-0000-0000-000000000001", Type = 24, Text = "Lost Folder" }));
            });
        }

        // The stand-in's data folder copied, its menus changed.
        internal static string CopyOfTheCollection(string name, Action<Newtonsoft.Json.Linq.JArray> change)
        {
            var folder = Path.Combine(Path.GetTempPath(), name);
            // Copies every file of DefaultDataFolder, subfolders included, into the temp folder of
            // that name, overwriting earlier copies.
            foreach (var file in Directory.GetFiles(ServerStandIn.Server.DefaultDataFolder, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(folder, Path.GetRelativePath(ServerStandIn.Server.DefaultDataFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
            // menus.json is parsed as a JSON array, changed by the caller, and written back before
            // the folder path is returned for Server.Reload.
            var menus = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(folder, "menus.json")));
            change(menus);
            File.WriteAllText(Path.Combine(folder, "menus.json"), menus.ToString());
            return folder;
        }

        private static string Focused()
        {
            // Reads the text of the button behind the EventSystem's selected object. It throws if
            // nothing is selected or the object has no ActorButtonComponent.
            return UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<ActorButtonComponent>().Button.Text;
        }

        private static void Press(AppHarness app, KeyCode key, int times)
        {
            for (var i = 0; i < times; i++) app.Press(key);
        }

        [Fact]
        public void ArrowsReachEveryTileAcrossPagesAndEscapeComesBackToTheTileItLeft()
        {
            try
            {
                // The help on the synopsis' arrows already seen.
                using (var app = Start(Configuration.Replace("\"NewMenuInfo\":true", "\"NewMenuInfo\":true,\"HelpLeftRightButton\":true")))
                {
                    AppHarness.Server.Reload(TwelveMoviesAndAFolder());
                    SignIn(app);
                    app.UntilShown("TV Shows");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Night Train");
                    // Five columns, two rows a page: the eleventh tile is on the second page, its poster asked for.
                    app.Until(() => AppHarness.Server.ReceivedUrls().Any(u => u.EndsWith("/poster-movie-11")), "the posters of the second page");
                    Assert.DoesNotContain("Movie 11", app.Screen);

                    // Nine Rights from the first tile reach the tenth, Movie 10, the last of the
                    // first page.
                    Press(app, KeyCode.RightArrow, 9);
                    Assert.Equal("Movie 10", Focused());
                    app.Press(KeyCode.DownArrow);
                    // The second page has only Movie 11, Movie 12 and Lost Folder. With nothing
                    // below Movie 10's column, Down goes to the last tile.
                    Assert.Equal("Lost Folder", Focused());
                    Assert.Contains("Movie 11", app.Screen);
                    Assert.DoesNotContain("Night Train", app.Screen);
                    // On the second page too, Down with no tile a row below goes to the last one.
                    app.Press(KeyCode.LeftArrow);
                    // Left moves to Movie 12, and Down again finds no tile below and goes to Lost
                    // Folder.
                    app.Press(KeyCode.DownArrow);
                    Assert.Equal("Lost Folder", Focused());

                    // The folder the server does not have: it says so, and the focus stays.
                    app.Press(KeyCode.Return);
                    app.UntilShown("The action failed.");
                    app.Until(() => RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle
                        && NavigationController.Instance.HasFocus(RenvetecController.Instance.LastMenuComponent.View), "the menu with the focus");
                    // The menu fades back in, then gives the focus back to its tile.
                    app.Device.Run(2f, 0.05f);
                    Assert.Contains(AppHarness.Server.Received("Menu"), r => r.Contains("40000000-0000-0000-0000-000000000001"));
                    Assert.Equal("Lost Folder", Focused());

                    // Ten Lefts from the thirteenth tile reach the third, Night Train, back on the
                    // first page.
                    Press(app, KeyCode.LeftArrow, 10);
                    Assert.Equal("Night Train", Focused());
                    Assert.Contains("Night Train", app.Screen);
                    app.Press(KeyCode.Return);
                    app.Until(() => RenvetecController.Instance.CurrentSynopsis != null && RenvetecController.Instance.CurrentSynopsis.IsFadeInCompleted, "the synopsis");
                    app.Press(KeyCode.Escape);
                    app.Until(() => RenvetecController.Instance.CurrentSynopsis == null, "the menu again");
                    app.UntilShown("Night Train");
                    Assert.Equal("Night Train", Focused());

                    // Back to the main menu, on the tile it left; there Escape stays.
                    app.Press(KeyCode.Escape);
                    app.UntilShown("TV Shows");
                    // Back on the main menu, the focus returns to Movies, the tile that was
                    // opened.
                    Assert.Equal("Movies", Focused());
                    app.Press(KeyCode.RightArrow);
                    app.Press(KeyCode.Return);
                    app.UntilShown("Example Show");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Season 1");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Second Step");
                    // Three Escapes go from the season's episodes to the season, then the show,
                    // then the main menu.
                    Press(app, KeyCode.Escape, 3);
                    app.UntilShown("TV Shows");
                    app.Press(KeyCode.Escape);
                    // On the main menu Escape leaves the menu and its focus in place.
                    for (var i = 0; i < 10; i++) app.Device.Step(0.05f);
                    Assert.Contains("Movies", app.Screen);
                    Assert.Equal("TV Shows", Focused());
                }
            }
            finally { AppHarness.Server.Reload(ServerStandIn.Server.DefaultDataFolder); }
        }

        [Fact]
        public void ChildModeIsSwitchedOnWithAChosenCodeAndOffOnlyWithIt()
        {
            try
            {
                // The stored configuration has a PIN but parental control is off.
                using (var app = Start(Configuration.Replace("\"SequenceStates\"", "\"ParentalControlPinCode\":\"1234\",\"SequenceStates\"")))
                {
                    SignIn(app);
                    app.UntilShown("TV Shows");
                    app.Press(KeyCode.Return);
                    app.UntilShown("Blue Harbour");
                    // The bar's Application panel by the arrows, down to the Child mode item, Return; a code typed by digits.
                    var bar = (Assets.Scripts.Components.Crossbar.CrossBarComponent)app.Root.MenuBar;
                    // Opens the bar on the movies and chooses the given label two panels to the
                    // right, on the Application panel.
                    Action<string> childMode = label =>
                    {
                        MenuBarTests.MenuKey(app, bar);
                        MenuBarTests.Choose(app, bar, 2, label);
                    };
                    childMode("Child mode");
                    app.UntilShown("Choose a parental code");
                    // Digits followed by a newline submit the code.
                    Input.HostType("2468\n");
                    // Exactly one Menu request carries the active flag, so the menu was read again
                    // for children.
                    app.Until(() => AppHarness.Server.Received("Menu").Count(r => r.Contains("\"IsParentalControlActive\":true")) == 1, "the menu read for children");
                    app.Until(() => !app.Screen.Contains("Blue Harbour"), "the movies for children");
                    Assert.True(RenvetecBusiness.Instance.IsParentalControlActive);
                    // The new code is written to configuration.dat, replacing 1234.
                    Assert.Contains("\"ParentalControlPinCode\":\"2468\"", File.ReadAllText(AppHarness.DataFolder + "/configuration.dat"));

                    childMode("Leave child mode");
                    app.UntilShown("Type the parental code");
                    Input.HostType("1234\n");
                    // The old code 1234 is refused and parental control stays on.
                    app.UntilShown("Wrong parental code.");
                    Assert.True(RenvetecBusiness.Instance.IsParentalControlActive);
                    Input.HostType("2468\n");
                    app.UntilShown("Blue Harbour");
                    Assert.False(RenvetecBusiness.Instance.IsParentalControlActive);
                    Assert.DoesNotContain("Type the parental code", app.Screen);
                }
            }
            finally { AppHarness.Server.Reload(); }
        }

        [Fact]
        public void AScanRunningOnTheServerShowsAsATaskAtSignIn()
        {
            try
            {
                using (var app = Start())
                {
                    // A scan started on the server (by its own interface) before this sign-in.
                    using (var http = new System.Net.Http.HttpClient())
                        http.PostAsync("http://127.0.0.1:8585/api/1.2/StartScan", new System.Net.Http.StringContent("{}")).Result.EnsureSuccessStatusCode();
                    SignIn(app);
                    app.UntilShown("The media server is running tasks");
                    // The state watcher reads the running scan as one task.
                    app.Until(() => RenvetecController.Instance.CurrentState != null && RenvetecController.Instance.CurrentState.TaskCount == 1, "the task read by the state watcher");
                }
            }
            finally { AppHarness.Server.Reload(); }
        }

        [Fact]
        public void TheSettingsShowTheCollectionsCountsFromTheServer()
        {
            // No folder yet: the sign-in opens the settings.
            using (var app = Start(Configuration.Replace("\"Folders\":[{\"Path\":\"/storage/movies\"}]", "\"Folders\":[]")))
            {
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
                UnityEngine.Object.Destroy(app.Find<CheckSecurityComponent>().gameObject);
                app.Root.StartApplication();
                app.UntilShown("Update the player");
                app.Press(KeyCode.DownArrow);
                app.Press(KeyCode.Return);
                // Each count shows as a label followed by its number on the next screen line.
                app.Until(() => app.Screen.Contains("Movies\n3\nTV shows\n1\nSeasons\n1\nEpisodes\n2\nSagas\n0\n4K movies\n1\n3D movies\n0"), "the counts");
                // The counts come from a single GetCollectionStats request.
                Assert.Single(AppHarness.Server.Received("GetCollectionStats"));
            }
        }
    }
}
