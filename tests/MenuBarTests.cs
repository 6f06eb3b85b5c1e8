/*
 * Drives the menu bar (CrossBarComponent) end to end through AppHarness. Each test signs in with
 * Open or OpenMovies, waits for RenvetecController to go idle, then presses keys or host buttons
 * and waits with Until for the screen, the bar or AppHarness.Server to change. MenuKey, Choose and
 * Right form the shared path: focus the menu, open the bar with the Options button, step right
 * across panels, then go down to a labelled item and press Return. MenuTests reuses MenuKey and
 * Choose. AppHarness.Server holds the collection across tests, so a test that changes it calls
 * Server.Reload before returning.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.EditMedia;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Components.Standalone;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using Renvetec.Api.Common;
using UnityEngine;
using Xunit;
using Text = UnityEngine.UI.Text;

namespace Tests
{
    public class MenuBarTests
    {
        /// <summary>
        /// The key of The Long Road on the server, used for both the button (FindButton, GetButton)
        /// and the media (FindMedia) lookups.
        /// </summary>
        private static readonly Guid LongRoad = new Guid("30000000-0000-0000-0000-000000000001");

        // Behind the licence check (as the check would): the menu bar and the media-center
        // controller on the server stand-in, until the controller is idle.
        private static AppHarness Open(bool mainMenu = false)
        {
            // With a stored configuration (MenuTests'), sign-in ends at the main menu.
            var app = mainMenu ? MenuTests.Start() : new AppHarness();
            // The collection as the data folder has it (a failed run may have changed it).
            AppHarness.Server.Reload();
            // RenvetecBusiness.Instance is written a few steps below, so the root and the business
            // object must both exist first.
            app.Until(() => RootController.Instance != null && RenvetecBusiness.Instance != null, "the root");
            if (mainMenu)
            {
                // Past the language choice, the licence check runs: StartApplication stands for it.
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
                // Destroying the check's object leaves StartApplication below as the only way the
                // application starts, the same order MenuTests.SignIn keeps.
                UnityEngine.Object.Destroy(app.Find<CheckSecurityComponent>().gameObject);
            }
            // Sets the same address and port as MenuTests.Configuration, so the path without a
            // stored configuration also reaches the local server.
            RenvetecBusiness.Instance.Configuration.Ip = "127.0.0.1";
            RenvetecBusiness.Instance.Configuration.Port = 8585;
            app.Root.StartApplication();
            // The update prompt comes first. Down then Return picks its second button, which
            // MenuTests.SignIn describes as No.
            app.UntilShown("Update the player");
            app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
            // Returning only once the controller is idle means every test starts from a controller
            // that accepts menu requests.
            app.Until(() => RenvetecController.Instance != null && RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle, "the controller");
            return app;
        }

        private static string[] ItemLabels(CrossBarComponent bar)
        {
            // Includes inactive elements (the true argument) and reads, in child order, the text
            // of each element's child named "_label". First throws if an element has no such
            // child.
            return bar.GetComponentsInChildren<CrossBarElementComponent>(true)
                .Select(e => e.GetComponentsInChildren<Text>(true).First(t => t.name == "_label").text).ToArray();
        }

        // The menu key on the focused tile of the movies menu, once the menu is idle with the focus.
        internal static void MenuKey(AppHarness app, CrossBarComponent bar)
        {
            // The Options press must land on a focused tile of an idle menu, so this waits for
            // both first.
            UntilMenuFocused(app);
            // The bar opens only on an idle controller: a menu still reloading from the server
            // refuses it, and the user presses again.
            app.Until(() =>
            {
                Input.HostButton("Options");
                // Each attempt steps up to 20 frames of 0.05 s, one second in all, for the bar to
                // show. If it does not, Until repeats the whole attempt, pressing Options again.
                for (var i = 0; i < 20 && !bar.IsVisible; i++) app.Device.Step(0.05f);
                return bar.IsVisible;
            }, "the bar");
            // Ten is the item count of the media panel on a movie tile in Standard mode, as the
            // first test asserts. On a bar with another count this wait would not end.
            app.Until(() => ItemLabels(bar).Length == 10, "the media panel's items");
            app.Device.Step(0.05f);
        }

        private static void UntilMenuFocused(AppHarness app)
        {
            // Idle alone is not enough. LastMenuComponent must exist and NavigationController must
            // hold the focus on its view, or the keys reach something else.
            app.Until(() => RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle && RenvetecController.Instance.LastMenuComponent != null
                && NavigationController.Instance.HasFocus(RenvetecController.Instance.LastMenuComponent.View), "the menu with the focus");
        }

        [Fact]
        public void TheBarOnAMovieTileShowsItsOptionsMarksItSeenAndDeletesIt()
        {
            using (var app = Open(true))
            {
                // Cast to CrossBarComponent to read IsVisible and Context and to search its
                // children.
                var bar = (CrossBarComponent)app.Root.MenuBar;
                app.UntilShown("Movies");
                app.Press(KeyCode.Return);
                app.UntilShown("The Long Road");
                MenuKey(app, bar);

                // Up and Down move through the items in this order. The steps below rely on Seen
                // being first, Not seen second and Delete last.
                Assert.Equal(new[] { "Seen", "Not seen", "Edit", "Download subtitles", "Bonus videos", "Identify",
                    "Change the picture", "Group", "Edit the categories", "Delete" }, ItemLabels(bar));
                Assert.Contains("Media", app.Screen);

                // Return on the first item, Seen.
                app.Press(KeyCode.Return);
                // The server returns SeenState as JSON. It is cast to a nullable int so a missing
                // field compares unequal instead of throwing.
                app.Until(() => (int?)AppHarness.Server.FindMedia(LongRoad)["SeenState"] == (int)SeenState.Seen, "the seen state on the server");
                Assert.False(bar.IsVisible);
                // Besides the server, the menu's own tile must take on the new state.
                app.Until(() => RenvetecController.Instance.LastMenuComponent.GetButton(LongRoad).SeenState == SeenState.Seen, "the tile seen");

                // Not seen, the second item.
                MenuKey(app, bar);
                app.Press(KeyCode.DownArrow);
                app.Press(KeyCode.Return);
                app.Until(() => (int?)AppHarness.Server.FindMedia(LongRoad)["SeenState"] == (int)SeenState.Unseen, "the unseen state on the server");
                app.Until(() => RenvetecController.Instance.LastMenuComponent.GetButton(LongRoad).SeenState == SeenState.Unseen, "the tile not seen");

                // Up from the first item wraps to the last: Delete; No in its confirm box keeps it.
                MenuKey(app, bar);
                app.Press(KeyCode.UpArrow);
                app.Press(KeyCode.Return);
                app.UntilShown("Yes");
                // Down moves from Yes to No, so this Return declines.
                app.Press(KeyCode.DownArrow);
                app.Press(KeyCode.Return);
                app.Until(() => !app.Screen.Contains("Yes"), "the confirm box closed");
                Assert.NotNull(AppHarness.Server.FindMedia(LongRoad));
                // The media is still on the server and no DeleteMedia request was ever received.
                Assert.Empty(AppHarness.Server.Received("DeleteMedia"));

                // Yes deletes it.
                MenuKey(app, bar);
                app.Press(KeyCode.UpArrow);
                app.Press(KeyCode.Return);
                app.UntilShown("Yes");
                // Return on Yes, which holds the focus when the box opens.
                app.Press(KeyCode.Return);
                app.Until(() => AppHarness.Server.FindMedia(LongRoad) == null, "the deletion on the server");
                app.Until(() => !app.Screen.Contains("The Long Road"), "the tile gone");
                // The deletion changed the server's collection, so it is restored for the tests
                // that follow.
                AppHarness.Server.Reload();
            }
        }

        // At the licence check the application does not run yet: no bar, the menu key opens nothing.
        [Fact]
        public void TheMenuKeyOpensNothingBeforeTheApplication()
        {
            // Start writes the configuration, but nothing calls StartApplication, so the app stays
            // at the licence check.
            using (var app = MenuTests.Start())
            {
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
                Input.HostButton("Options");
                // Ten frames of 0.05 s give the key time to take effect before checking that no
                // ContextMenuComponent was created.
                for (var i = 0; i < 10; i++) app.Device.Step(0.05f);
                Assert.Null(app.Find<Assets.Scripts.Components.ContextMenuComponent>());
            }
        }

        private static SlideItemButtonComponent[] SlideItems(CrossBarComponent bar)
        {
            // Inactive slide items are included, as in ItemLabels, so the two lists can be
            // compared index by index.
            return bar.GetComponentsInChildren<SlideItemButtonComponent>(true);
        }

        // The slide items (touch only) show the bar's panel; its toggle is switched by Return.
        [Fact]
        public void TheSlideItemsFollowTheBarsPanelAndReturnSwitchesItsToggle()
        {
            CrossBarComponent bar;
            using (var app = OpenMovies(out bar))
            {
                MenuKey(app, bar);
                // Each slide item's value text equals the bar label at the same index.
                Assert.Equal(ItemLabels(bar), SlideItems(bar).Select(i => i.ValueText.text));

                // The toggle sits on the panel one step to the right of the media panel.
                Choose(app, bar, 1, "Always use FourCC");
                app.Until(() => RenvetecBusiness.Instance.Configuration.AutoUseFourCC, "the setting switched");
                // After the toggle switches, the slide items still match the labels.
                Assert.Equal(ItemLabels(bar), SlideItems(bar).Select(i => i.ValueText.text));
                app.Press(KeyCode.Escape);
                // Escape closes the bar, and its slide items go with it, leaving none among its
                // children.
                app.Until(() => SlideItems(bar).Length == 0, "the slide items gone with the bar");
            }
        }

        // The media panel of a movie tile, opened by the menu key: what each mode and state keeps.
        [Fact]
        public void MovieTileOptionsFollowModeAndState()
        {
            // Each case gives a behaviour mode, the offline flag, and the labels of the media
            // panel's visible items joined by spaces. Integrator keeps the first six of Standard's
            // ten. ReadOnly and offline keep none.
            var cases = new[]
            {
                Tuple.Create(RenvetecBehaviourModeEnum.Standard, false, "ContextMenu.Seen ContextMenu.UnSeen ContextMenu.Edit ContextMenu.DownloadSubtitle ContextMenu.YoutubeBonusContent CrossBar.SCRAP ContextMenu.ChangePicture Groups.GroupItem ContextMenu.EditCategoryLinks ContextMenu.Delete"),
                Tuple.Create(RenvetecBehaviourModeEnum.Integrator, false, "ContextMenu.Seen ContextMenu.UnSeen ContextMenu.Edit ContextMenu.DownloadSubtitle ContextMenu.YoutubeBonusContent CrossBar.SCRAP"),
                Tuple.Create(RenvetecBehaviourModeEnum.ReadOnly, false, ""),
                Tuple.Create(RenvetecBehaviourModeEnum.Standard, true, ""),
            };
            CrossBarComponent bar;
            using (var app = OpenMovies(out bar))
            {
                foreach (var c in cases)
                {
                    RenvetecBusiness.Instance.CurrentBehaviour = c.Item1;
                    RenvetecBusiness.Instance.Configuration.IsOffline = c.Item2;
                    // The previous context is kept so the wait below ends only when this Options
                    // press has given the bar a different context object.
                    var before = bar.Context;
                    UntilMenuFocused(app);
                    Input.HostButton("Options");
                    app.Until(() => bar.Context != before, "the bar's context");
                    // First throws if the new context has no panel titled CrossBar.Media.
                    var media = bar.Context.Panels.First(p => p.Title == "CrossBar.Media");
                    // An item counts as visible when it has no IsVisible predicate or the
                    // predicate returns true. An empty panel therefore joins to the empty string
                    // of the last two cases.
                    Assert.Equal(c.Item3, string.Join(" ", media.Items.Where(i => i.IsVisible == null || i.IsVisible()).Select(i => i.Label)));
                    // Fifteen frames give the bar time to show if it will. Escape is pressed only
                    // when it did, so each case starts with the bar closed.
                    for (var i = 0; i < 15; i++) app.Device.Step(0.05f);
                    if (bar.IsVisible)
                    {
                        app.Press(KeyCode.Escape);
                        app.Until(() => !bar.IsVisible, "the bar closed");
                    }
                }
            }
        }

        // The application panel: settings and the collection switch by mode, disconnect offline.
        [Theory]
        [InlineData(RenvetecBehaviourModeEnum.Standard, false, "CrossBar.Settings CrossBar.SwapCollection ContextMenu.UpdateZmc CrossBar.Disconnect")]
        [InlineData(RenvetecBehaviourModeEnum.ReadOnly, false, "CrossBar.SwapCollection CrossBar.Disconnect")]
        [InlineData(RenvetecBehaviourModeEnum.Integrator, false, "")]
        [InlineData(RenvetecBehaviourModeEnum.Standard, true, "CrossBar.Disconnect")]
        public void ApplicationOptionsFollowModeAndState(RenvetecBehaviourModeEnum mode, bool offline, string expected)
        {
            // Open without the main menu gives a fresh harness with no stored configuration.
            using (var app = Open())
            {
                RenvetecBusiness.Instance.CurrentBehaviour = mode;
                RenvetecBusiness.Instance.Configuration.IsOffline = offline;

                // The panel is read straight from the MenuView context with no key pressed. Its
                // items' IsVisible predicates run only when evaluated below, after the mode and
                // the offline flag are set.
                var panel = MenuBarContexts.Get(MenuBarContextsEnum.MenuView).Panels.First(p => p.Title == "CrossBar.Application");

                // An item with no predicate counts as visible. An empty result is the empty
                // string, as in the Integrator case.
                Assert.Equal(expected, string.Join(" ", panel.Items.Where(i => i.IsVisible == null || i.IsVisible()).Select(i => i.Label)));
            }
        }

        // Right to the panel (the bar lays out a panel's items one a frame), down to the item, Return.
        internal static void Choose(AppHarness app, CrossBarComponent bar, int rights, string label)
        {
            // Rights are counted from the panel the bar opens on. Right waits after each press, so
            // the panel has moved before its items are read.
            Right(app, rights);
            // The bar lays out a panel's items one per frame, so the label is awaited before its
            // index is taken.
            app.Until(() => ItemLabels(bar).Contains(label), "\"" + label + "\" on the bar");
            // The first occurrence's index is the number of Down presses from the top item. For
            // example, "Seen" at index 0 needs none and "Group" at index 7 needs seven.
            for (var i = Array.IndexOf(ItemLabels(bar), label); i > 0; i--) app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
        }

        private static void Right(AppHarness app, int panels)
        {
            for (var i = 0; i < panels; i++)
            {
                app.Press(KeyCode.RightArrow);
                // Fifteen frames of 0.05 s (0.75 s) after each press let the panel settle before
                // the next press.
                for (var j = 0; j < 15; j++) app.Device.Step(0.05f);
            }
        }

        private static AppHarness OpenMovies(out CrossBarComponent bar)
        {
            // Signs in to the main menu, opens its first tile, Movies, and waits for The Long
            // Road. The bar is returned through the out parameter.
            var app = Open(true);
            bar = (CrossBarComponent)app.Root.MenuBar;
            app.UntilShown("Movies");
            app.Press(KeyCode.Return);
            app.UntilShown("The Long Road");
            return app;
        }

        private static string[] Tiles()
        {
            // The texts of the last menu's tiles in their current order, so a sort shows as a new
            // order and a filter as a shorter array.
            return RenvetecController.Instance.LastMenuComponent.CurrentOrdering.Select(b => b.Text).ToArray();
        }

        [Fact]
        public void GroupTakesATypedNameAndNothingForAnEmptyOne()
        {
            CrossBarComponent bar;
            using (var app = OpenMovies(out bar))
            {
                // Left from the first tile reaches the search field and no further: the closed bar
                // offers nothing to select.
                UntilMenuFocused(app);
                // Kept so the test can check that Down from the search field returns to this same
                // tile.
                var tile = NavigationController.Instance.CurrentSelected;
                app.Press(KeyCode.LeftArrow);
                Assert.Same(StandaloneTopBarComponent.Instance.Search.SearchInput.gameObject, NavigationController.Instance.CurrentSelected);
                app.Press(KeyCode.LeftArrow);
                // A second Left stays on the search input, so nothing lies further left.
                Assert.Same(StandaloneTopBarComponent.Instance.Search.SearchInput.gameObject, NavigationController.Instance.CurrentSelected);
                app.Press(KeyCode.DownArrow);
                Assert.Same(tile, NavigationController.Instance.CurrentSelected);

                MenuKey(app, bar);
                Choose(app, bar, 0, "Group");
                app.UntilShown("Cancel");
                // Return in the name popup with nothing typed. Only one GroupItem request is
                // expected below, from the named group.
                app.Press(KeyCode.Return);
                app.Until(() => !app.Screen.Contains("Cancel"), "the popup closed");

                MenuKey(app, bar);
                Choose(app, bar, 0, "Group");
                app.UntilShown("Cancel");
                // The name goes through host input. One frame lets the field take it before
                // Return.
                Input.HostType("Saga");
                app.Device.Step(0.05f);
                app.Press(KeyCode.Return);
                app.Until(() => Tiles().Contains("Saga"), "the group tile");
                // Exactly one GroupItem request, which shows the empty name sent none.
                Assert.Single(AppHarness.Server.Received("GroupItem"));
                // The movie now belongs to the group and is no longer a tile of its own.
                Assert.DoesNotContain("The Long Road", Tiles());
                AppHarness.Server.Reload();
            }
        }

        [Fact]
        public void TheDisplayPanelSortsAndFiltersTheMenuAndEscapeClosesTheBar()
        {
            CrossBarComponent bar;
            using (var app = OpenMovies(out bar))
            {
                // The order as the server returns it, before any sort.
                Assert.Equal(new[] { "The Long Road", "Blue Harbour", "Night Train" }, Tiles());
                MenuKey(app, bar);
                Choose(app, bar, 1, "");
                app.UntilShown("Name (A to Z)");
                app.Press(KeyCode.DownArrow);
                // Down and Return pick a sort choice. The order that results is alphabetical, as
                // the next lines assert.
                app.Press(KeyCode.Return);
                app.Until(() => Tiles().First() == "Blue Harbour", "the sorted tiles");
                Assert.Equal(new[] { "Blue Harbour", "Night Train", "The Long Road" }, Tiles());
                Assert.Contains("Name (A to Z)", app.Screen);

                // The seen filter keeps the seen tile; the bar stays until Escape.
                MenuKey(app, bar);
                // Seen on the display panel filters the menu down to the one seen tile.
                Choose(app, bar, 1, "Seen");
                app.Until(() => Tiles().Length == 1, "the filtered tiles");
                Assert.Equal(new[] { "Night Train" }, Tiles());
                app.Press(KeyCode.Escape);
                app.Until(() => !bar.IsVisible, "the bar closed");
                // Ten frames after the bar closes, the filtered tile is still on screen.
                for (var i = 0; i < 10; i++) app.Device.Step(0.05f);
                Assert.Contains("Night Train", app.Screen);
            }
        }

        [Fact]
        public void TheMenuKeyOnTheMainMenuItsSearchFieldAndAnEmptyMenuOpensTheBarAndEscapeClosesOnlyIt()
        {
            // The collection is replaced by a changed copy partway through, so the default data
            // folder is restored in finally.
            try
            {
                using (var app = Open(true))
                {
                    var bar = (CrossBarComponent)app.Root.MenuBar;
                    app.UntilShown("TV Shows");
                    UntilMenuFocused(app);
                    Input.HostButton("Options");
                    // The main menu's bar has a different item count from a movie tile's, so any
                    // item at all ends the wait.
                    app.Until(() => bar.IsVisible && ItemLabels(bar).Length > 0, "the bar");
                    app.Press(KeyCode.Escape);
                    for (var i = 0; i < 20; i++) app.Device.Step(0.05f);
                    Assert.False(bar.IsVisible);
                    Assert.Contains("TV Shows", app.Screen);
                    // Escape closed only the bar. The menu is still shown and sign-in did not
                    // restart with its update prompt.
                    Assert.DoesNotContain("Update the player", app.Screen);

                    // On the search field, the menu key opens the menu's own bar.
                    app.Press(KeyCode.LeftArrow);
                    Input.HostButton("Options");
                    app.Until(() => bar.IsVisible && ItemLabels(bar).Length > 0, "the menu's bar");
                    // On the search field, the first panel holds a single item.
                    Assert.Equal(new[] { "Identify" }, ItemLabels(bar));
                    for (var i = 0; i < 15; i++) app.Device.Step(0.05f);
                    Right(app, 2);
                    // Two panels to the right is the Application panel, with the Standard mode
                    // items of the theory above.
                    Assert.Equal(new[] { "Settings", "Change collection", "Update the application", "Disconnect" }, ItemLabels(bar));
                    app.Press(KeyCode.Escape);
                    app.Until(() => !bar.IsVisible, "the bar closed");

                    // A menu with no tile: the menu key opens the bar (on the tile that opened it); Settings on the Application panel.
                    AppHarness.Server.Reload(MenuTests.CopyOfTheCollection("menu-bar-tests-collection", menus => ((Newtonsoft.Json.Linq.JArray)menus[2]["Buttons"]).Clear()));
                    // Down leaves the search field for the tile it left. Right then selects TV
                    // Shows and Return opens it.
                    app.Press(KeyCode.DownArrow);
                    app.Press(KeyCode.RightArrow);
                    app.Press(KeyCode.Return);
                    // The Menu request naming this id is the one MenuTests sees when TV Shows
                    // opens, so the empty menu has been asked for.
                    app.Until(() => AppHarness.Server.Received("Menu").Any(r => r.Contains("20000000-0000-0000-0000-000000000002")), "the empty menu");
                    UntilMenuFocused(app);
                    for (var i = 0; i < 20; i++) app.Device.Step(0.05f);
                    Input.HostButton("Options");
                    app.Until(() => bar.IsVisible && ItemLabels(bar).Length > 0, "the bar on the empty menu");
                    for (var i = 0; i < 15; i++) app.Device.Step(0.05f);
                    // The empty menu still opens the bar, and Settings sits two panels to the
                    // right.
                    Choose(app, bar, 2, "Settings");
                    // The settings view opens under the controller's CanvasContextual.
                    app.Until(() => RenvetecController.Instance.CanvasContextual.GetComponentInChildren<Assets.Scripts.Components.Settings.SettingsViewComponent>() != null, "the settings");
                }
            }
            finally { AppHarness.Server.Reload(ServerStandIn.Server.DefaultDataFolder); }
        }

        [Fact]
        public void TheApplicationPanelOpensTheSettingsAndDisconnects()
        {
            CrossBarComponent bar;
            using (var app = OpenMovies(out bar))
            {
                MenuKey(app, bar);
                Choose(app, bar, 2, "Settings");
                app.Until(() => RenvetecController.Instance.CanvasContextual.GetComponentInChildren<Assets.Scripts.Components.Settings.SettingsViewComponent>() != null, "the settings");
                app.Press(KeyCode.Escape);

                // The current controller is kept so the wait below can tell when Disconnect has
                // replaced it.
                var controller = RenvetecController.Instance;
                UntilMenuFocused(app);
                Input.HostButton("Options");
                app.Until(() => ItemLabels(bar).Length > 0, "the bar");
                for (var i = 0; i < 15; i++) app.Device.Step(0.05f);
                Choose(app, bar, 2, "Disconnect");
                // Disconnect leads to a new, non-null controller, which means sign-in ran again.
                app.Until(() => RenvetecController.Instance != controller && RenvetecController.Instance != null, "a new sign-in");
                // The repeated sign-in uses the stored configuration and ends at the main menu.
                app.UntilShown("TV Shows");
            }
        }

        [Fact]
        public void TheMenuKeyOpensTheBarOnAShowASeasonAndAnEpisode()
        {
            using (var app = Open(true))
            {
                var bar = (CrossBarComponent)app.Root.MenuBar;
                app.UntilShown("TV Shows");
                app.Press(KeyCode.DownArrow);
                app.Press(KeyCode.Return);
                // Each pass waits for the tile, opens the bar and checks that it offers Seen, then
                // closes it. The Return after that opens the focused tile, which the next pass
                // waits for.
                foreach (var tile in new[] { "Example Show", "Season 1", "Pilot" })
                {
                    app.UntilShown(tile);
                    UntilMenuFocused(app);
                    Input.HostButton("Options");
                    app.Until(() => bar.IsVisible && ItemLabels(bar).Contains("Seen"), "the bar on " + tile);
                    for (var i = 0; i < 15; i++) app.Device.Step(0.05f);
                    app.Press(KeyCode.Escape);
                    app.Until(() => !bar.IsVisible, "the bar closed");
                    app.Press(KeyCode.Return);
                }
            }
        }

        [Fact]
        public void IdentifyChangeThePictureDownloadSubtitlesAndEditTheCategories()
        {
            // The file goes in the harness data folder, where the player can read it.
            var file = AppHarness.DataFolder + "/The Long Road.mkv";
            using (var app = Open(true))
            {
                // The stand-ins: a wrong title on the server, the movie's file on the player.
                AppHarness.Server.SetButtonField(LongRoad, "Text", "Wrong Title");
                // 200000 bytes, each the low byte of its index (256 becomes 0 again), give fixed
                // content for the hash below.
                System.IO.File.WriteAllBytes(file, Enumerable.Range(0, 200000).Select(i => (byte)i).ToArray());
                AppHarness.Server.SetMediaField(LongRoad, "Path", file);
                var bar = (CrossBarComponent)app.Root.MenuBar;
                app.UntilShown("Movies");
                app.Press(KeyCode.Return);
                app.UntilShown("Wrong Title");

                // Identify: the server names the movie from its file again.
                MenuKey(app, bar);
                Choose(app, bar, 0, "Identify");
                // Identify's result shows as the tile's text going back to The Long Road.
                app.Until(() => Tiles().Contains("The Long Road"), "the identified title");

                // The pictures held for the movie; Right and Return picks the background.
                MenuKey(app, bar);
                Choose(app, bar, 0, "Change the picture");
                app.UntilShown("background-long-road");
                Assert.Contains("poster-long-road", app.Screen);
                // Right moves from the poster to the background picture, and Return saves it as
                // the button's Icon.
                app.Press(KeyCode.RightArrow);
                app.Press(KeyCode.Return);
                app.Until(() => (string)AppHarness.Server.FindButton(LongRoad)["Icon"] == "background-long-road", "the picture on the server");
                app.Until(() => !app.Screen.Contains("poster-long-road"), "the picker closed");
                // The menu's tile must take the new Icon as well as the server.
                app.Until(() => RenvetecController.Instance.LastMenuComponent.GetButton(LongRoad).Icon == "background-long-road", "the tile's new picture");

                // The file's hash, computed on the player, goes to the server.
                MenuKey(app, bar);
                Choose(app, bar, 0, "Download subtitles");
                app.UntilShown("The subtitles are downloaded.");
                // The hash stored on the server must equal the one MediaProbe.OpenSubtitlesHash
                // computes for the same file.
                Assert.Equal(DeviceStandIn.MediaProbe.OpenSubtitlesHash(file), (string)AppHarness.Server.FindMedia(LongRoad)["SubtitlesHash"]);
                app.Press(KeyCode.Escape);
                app.Until(() => !app.Screen.Contains("The subtitles are downloaded."), "the view closed");

                // The title's bonus videos: its bonus category on the media server.
                MenuKey(app, bar);
                Choose(app, bar, 0, "Bonus videos");
                app.UntilShown("The Long Road: Making of");
                // The bonus view asks the server for a Menu whose request contains the movie's id.
                Assert.Contains(AppHarness.Server.Received("Menu"), r => r.Contains(LongRoad.ToString()));
                app.Press(KeyCode.Escape);

                // The categories, typed with commas.
                MenuKey(app, bar);
                Choose(app, bar, 0, "Edit the categories");
                app.UntilShown("Cancel");
                // Commas split the typed text, with surrounding spaces dropped, so "Drama, Road"
                // gives two categories in order.
                Input.HostType("Drama, Road");
                app.Device.Step(0.05f);
                app.Press(KeyCode.Return);
                app.Until(() => AppHarness.Server.FindMedia(LongRoad)["Categories"] != null, "the categories on the server");
                Assert.Equal(new[] { "Drama", "Road" }, AppHarness.Server.FindMedia(LongRoad)["Categories"].Select(k => (string)k));
                AppHarness.Server.Reload();
            }
        }

        // Types the digits one a frame, then lets the key listener's sequence end (2 s idle).
        private static void TypeDigits(AppHarness app, string digits)
        {
            foreach (var digit in digits)
            {
                Input.HostType(digit.ToString());
                app.Device.Step(0.05f);
            }
            // Fifty frames of 0.05 s make 2.5 s, longer than the 2 s idle that ends the listener's
            // sequence.
            for (var i = 0; i < 50; i++) app.Device.Step(0.05f);
        }

        // Return on the edit view's selected button opens its popup; the digits end on Save, Return saves.
        private static void EditWithDigits(AppHarness app, string digits, string shown = null)
        {
            app.Press(KeyCode.Return);
            // The popup counts as open while a NumbersFocusSelectable exists, and as closed once
            // none does.
            app.Until(() => app.Find<Assets.Scripts.Components.EditMedia.NumbersFocusSelectable>() != null, "the popup");
            // One frame lets the popup take the focus before the first digit.
            app.Device.Step(0.05f);
            TypeDigits(app, digits);
            // When shown is given, the caller waits for the formatted value to appear before
            // Return saves it.
            if (shown != null) app.UntilShown(shown);
            app.Press(KeyCode.Return);
            app.Until(() => app.Find<Assets.Scripts.Components.EditMedia.NumbersFocusSelectable>() == null, "the popup closed");
        }

        [Fact]
        public void TheEditPopupsTakeDigitsAndSaveByReturn()
        {
            CrossBarComponent bar;
            using (var app = OpenMovies(out bar))
            {
                MenuKey(app, bar);
                Choose(app, bar, 0, "Edit");
                app.Until(() => app.Find<EditMediaComponent>() != null, "the edit view");
                // 1:42 is the duration shown before any edit.
                app.UntilShown("1:42");

                // Minutes over 59 become 59; a 5th digit ends the sequence (3 hour digits).
                EditWithDigits(app, "199");
                // "199" reads as hour 1 and minutes 99, capped to 59, so 3600 + 59 × 60 = 7140
                // seconds.
                app.Until(() => (int?)AppHarness.Server.FindButton(LongRoad)["Duration"] == 3600 + 59 * 60, "the duration on the server");
                EditWithDigits(app, "12345");
                // "12345" takes three hour digits, 123, then minutes 45, so 123 × 3600 + 45 × 60 =
                // 445500 seconds, shown as 123:45.
                app.Until(() => (int?)AppHarness.Server.FindButton(LongRoad)["Duration"] == 123 * 3600 + 45 * 60, "the duration on the server");
                app.UntilShown("123:45");

                // A rating over 100 is saved as 100.
                app.Press(KeyCode.DownArrow);
                EditWithDigits(app, "250");
                app.Until(() => (int?)AppHarness.Server.FindMedia(LongRoad)["Rating100"] == 100, "the rating on the server");

                // The editions by name; Return picks the selected one.
                app.Press(KeyCode.DownArrow);
                app.Press(KeyCode.Return);
                app.Until(() => app.Find<CustomButton>() != null, "the choices");
                app.Device.Step(0.05f);
                // The choices' labels under the root canvas. The only edition offered is 4K.
                var names = app.Root.Canvas.GetComponentsInChildren<CustomButton>().Select(b => b.GetComponentInChildren<Text>().text).ToList();
                Assert.Equal(new[] { "4K" }, names);
                app.Press(KeyCode.Return);
                app.Until(() => AppHarness.Server.FindMedia(LongRoad)["AdditionalItem"] != null, "the edition on the server");
                // The screen lists each label with its value on the next line, so the line after
                // "Edition" is its value.
                app.Until(() => app.Screen.Split('\n').SkipWhile(t => t != "Edition").Skip(1).First() == "4K", "the edition shown");

                // The date, typed day, month, year; the day is capped by the month's length.
                app.Until(() => app.Find<CustomButton>() == null, "the choices closed");
                app.Press(KeyCode.DownArrow);
                // "31022021" is day 31, month 02, year 2021. The day is capped to February 2021's
                // 28, and the capped date must show before Return.
                EditWithDigits(app, "31022021", "February 28, 2021");
                // Aired holds DateTime ticks, and only the date part is compared.
                app.Until(() => new DateTime((long)AppHarness.Server.FindMedia(LongRoad)["Aired"]).Date == new DateTime(2021, 2, 28), "the date on the server");
                app.UntilShown("2/28/2021");
                AppHarness.Server.Reload();
            }
        }
    }
}
