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
            UnityEngine.Object.Destroy(app.Find<CheckSecurityComponent>().gameObject);
            ConnectErrorEnum? ended = null;
            AuthSequence.Instance.OnSequenceEnded += e => ended = e;
            app.Root.StartApplication();
            // The update check offers the newer version of the stand-in: No.
            app.UntilShown("Update the player");
            app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
            app.Until(() => ended != null, "the end of sign-in");
            return ended;
        }

        internal static AppHarness Start(string configuration = Configuration)
        {
            return new AppHarness(d =>
            {
                d.Packages["com.elvenix.zappitiservice"] = "9.0.0";
                Directory.CreateDirectory(AppHarness.DataFolder);
                File.WriteAllText(AppHarness.DataFolder + "/configuration.dat", configuration);
            });
        }

        [Fact]
        public void SignInEndsAtTheMainMenuWithTheCollectionsItems()
        {
            using (var app = Start())
            {
                Assert.Equal(ConnectErrorEnum.None, SignIn(app));
                app.UntilShown("TV Shows");
                _out.WriteLine(app.Screen);
                Assert.Contains("Movies", app.Screen);
                Assert.NotNull(app.Root.MenuBar);
                Assert.Contains(AppHarness.Server.ReceivedUrls(), u => u.Contains("/Version/List"));
                Assert.NotEmpty(AppHarness.Server.Received("GetState"));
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

                app.Press(KeyCode.RightArrow);
                Assert.Equal("TV Shows", ActorButtonComponent.LastFocused.Button.Text);
                app.Press(KeyCode.Return);

                app.UntilShown("Example Show");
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
            using (var app = Start(Configuration.Replace("\"Portait\"", "\"" + variation + "\"")))
            {
                Assert.Equal(ConnectErrorEnum.None, SignIn(app));
                app.Until(() => ShowcaseMenuComponent.Instance != null && ShowcaseMenuComponent.Instance.GetCurrentSelectedModel() != null, "the showcase");
                _out.WriteLine(app.Screen);
                Assert.True(NavigationController.Instance.IsCurrentViewShowcaseMenu());
                Assert.Null(RenvetecController.Instance.LastMenuComponent);
                // A module an entry of the top menu (Movies, TV Shows), its items as tiles.
                var tiles = ShowcaseMenuComponent.Instance.GetComponentsInChildren<ScrollListElementShowcaseModule>();
                Assert.Equal(new[] { "The Long Road", "Blue Harbour", "Night Train", "Example Show" },
                    tiles.OrderBy(t => t.GetComponentInParent<ShowcaseModuleComponent>().transform.GetSiblingIndex()).ThenBy(t => t.Index).Select(t => t.DataText.text));
                Assert.Equal("The Long Road", ShowcaseMenuComponent.Instance.GetCurrentSelectedModel().Text);

                app.Press(KeyCode.DownArrow);
                Assert.Equal("Example Show", ShowcaseMenuComponent.Instance.GetCurrentSelectedModel().Text);
                app.Press(KeyCode.UpArrow);
                app.Press(KeyCode.RightArrow);
                Assert.Equal("Blue Harbour", ShowcaseMenuComponent.Instance.GetCurrentSelectedModel().Text);
                app.Press(KeyCode.Return);

                app.Until(() => RenvetecController.Instance.CurrentSynopsis != null, "the synopsis");
                Assert.Equal("Blue Harbour", RenvetecController.Instance.CurrentSynopsis.Button.Text);
            }
        }

        [Fact]
        public void InChildModeOpeningAMovieTilePlaysIt()
        {
            // The Long Road's file on this machine, for the scan the synopsis runs before playing.
            var video = Path.Combine(Path.GetTempPath(), "menu-tests-long-road.mkv");
            if (!File.Exists(video))
                Process.Start(new ProcessStartInfo("ffmpeg", "-v quiet -y -f lavfi -i color=black:s=1280x720:r=24 -t 1 -c:v libx264 -preset ultrafast \"" + video + "\"") { UseShellExecute = false }).WaitForExit();
            try
            {
                using (var app = Start(Configuration.Replace("\"SequenceStates\"", "\"ParentalControlPinCode\":\"1234\",\"ParentalControlActive\":true,\"SequenceStates\"")))
                {
                    AppHarness.Server.Reload();
                    AppHarness.Server.SetMediaField(new Guid("30000000-0000-0000-0000-000000000001"), "Path", video);
                    SignIn(app);
                    app.UntilShown("TV Shows");
                    app.Press(KeyCode.Return);

                    // Only the movies allowed for children; the first one plays at once.
                    app.UntilShown("Night Train");
                    Assert.DoesNotContain("Blue Harbour", app.Screen);
                    app.Press(KeyCode.Return);

                    app.UntilShown("THE LONG ROAD");
                    app.Until(() => app.Device.VideosPlayed.Count == 1, "the playback");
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
                RenvetecBusiness.Instance.Settings.Folders = null;

                Assert.Equal(ConnectErrorEnum.Failed, SignIn(app));
                for (var i = 0; i < 20; i++) app.Device.Step(0.05f);

                Assert.Equal(ConnectErrorEnum.Failed, AuthSequence.Instance.Context.CurrentConnectError);
                Assert.Null(RenvetecController.Instance.LastMenuComponent);
                Assert.Empty(AppHarness.Server.Received("GetState"));
                Assert.Empty(AppHarness.Server.Received("Menu"));
            }
        }

        // 4 columns, 2 rows a page, 11 tiles: page 0 holds tiles 0-7, page 1 tiles 8-10.
        [Theory]
        [InlineData(0, 1, 5)]   // page 0, top row: the tile below
        [InlineData(0, 5, 9)]   // page 0, last row: on to page 1
        [InlineData(0, 7, 10)]  // page 0, last row, no tile below: the last tile
        [InlineData(1, 0, 10)]  // page 1, last row: the last tile, counted on the page
        [InlineData(1, 2, 10)]
        public void DownGoesToTheTileBelowOrTheLastOne(int page, int position, int expected)
        {
            EngineHost.Reset();
            var tiles = Enumerable.Range(0, 11).Select(i => new GameObject("Tile" + i).AddComponent<ActorButtonComponent>()).ToList();
            var buttons = tiles.Select(t => t.gameObject.AddComponent<UnityEngine.UI.Button>()).ToList();
            Func<int, UnityEngine.UI.Selectable> select = p =>
            {
                var index = page * 8 + p;
                return index >= 0 && index < 11 ? buttons[index] : null;
            };

            tiles[page * 8 + position].SetNavigation(position, 4, 2, select, 11, page);

            Assert.Same(buttons[expected], tiles[page * 8 + position].EngineButton.navigation.selectOnDown);
        }
    }
}
