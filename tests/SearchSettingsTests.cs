/*
 * Drives the app with key presses to test search and settings, checking what the screen shows,
 * which requests reached `AppHarness.Server`, and what was saved to the configuration file.
 * `UntilMenuFocused` is the shared gate: every search and every return to the menu waits on it
 * before the next key. `Search` builds on it to type a query and return the ready
 * `SearchRootComponent`. `DownTo` walks settings rows by name or element ID. Each test starts its
 * own app in a `using` block from `MenuTests.Start`, signs in or forces the settings path, and
 * checks the outcome of each key.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.Elements;
using Assets.Scripts.Components.Search;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Components.Settings;
using Assets.Scripts.Components.Standalone;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SearchSettingsTests
    {
        private static void UntilMenuFocused(AppHarness app)
        {
            // All three conditions must hold together: the controller idle, a menu component
            // present, and navigation focus inside that menu's view. Otherwise a key sent next
            // could reach a screen that is still changing.
            app.Until(() => RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle && RenvetecController.Instance.LastMenuComponent != null
                && NavigationController.Instance.HasFocus(RenvetecController.Instance.LastMenuComponent.View), "the menu with the focus");
        }

        /// <summary>
        /// Read anew on each access, so a comparison made just after a key press sees the selection
        /// that press produced.
        /// </summary>
        private static GameObject Selected { get { return NavigationController.Instance.CurrentSelected; } }

        // From the main menu, Up reaches the top bar's search field; the text typed, Return searches.
        private static SearchRootComponent Search(AppHarness app, string text)
        {
            UntilMenuFocused(app);
            // Waiting for the menu's content before Up makes the Up land on the loaded menu rather
            // than on a half-built one.
            app.UntilShown("TV Shows");
            app.Press(KeyCode.UpArrow);
            Assert.Same(StandaloneTopBarComponent.Instance.Search.SearchInput.gameObject, Selected);
            // Return on the field only starts editing, so no Search request may have been sent
            // yet.
            app.Press(KeyCode.Return);
            Assert.Empty(AppHarness.Server.Received("Search"));
            Input.HostType(text);
            // One 0.05 s step lets the queued text reach the field before Return submits it.
            app.Device.Step(0.05f);
            app.Press(KeyCode.Return);
            SearchRootComponent search = null;
            // The assignment inside the lambda keeps the found component for the return value;
            // `IsReady` makes the caller see filled results.
            app.Until(() => (search = RenvetecController.Instance.LastMenuComponent as SearchRootComponent) != null && search.IsReady, "the search results");
            // `Single()` fails on zero or on several Search requests, so a duplicate request on
            // Return also fails the test.
            Assert.Contains("\"Text\":\"" + text + "\"", AppHarness.Server.Received("Search").Single());
            return search;
        }

        [Fact]
        public void SearchFromTheMenuShowsTheResultsByKindAndOpensTheChosenOne()
        {
            using (var app = MenuTests.Start())
            {
                MenuTests.SignIn(app);
                UntilMenuFocused(app);
                // The menu and its selected tile are kept so the end of the test can check that
                // Escape returns to these very objects.
                var mainMenu = RenvetecController.Instance.LastMenuComponent;
                var tile = Selected;
                var search = Search(app, "e");
                app.UntilShown("Directors");
                Assert.Equal(new[] { "Titles", "TV shows", "Episodes", "Actors", "Directors" }, search.GetComponentsInChildren<ResultTabComponent>().Select(k => k.HeaderValue.text));
                // Each kind's tile shows its first result, listed here in the same order as the
                // tab headers above.
                Assert.Equal(new[] { "The Long Road", "Example Show", "Second Step", "Ann Example", "Carl Director" },
                    new[] { search.TitlesResults, search.TvShowsResults, search.EpisodesResults, search.ActorsResults, search.DirectorsResults }.Select(k => k.Button.Text));
                // The width is compared to one decimal place.
                Assert.Equal(415.4f, search.LeftContainer.minWidth, 1);
                // Titles were found, so the first tile has the focus.
                Assert.Same(search.TitlesResults.gameObject, Selected);

                // The moves trace the grid: Actors sits below TV shows, and Episodes sits above
                // the tile to the right of Actors.
                app.Press(KeyCode.RightArrow);
                Assert.Same(search.TvShowsResults.gameObject, Selected);
                app.Press(KeyCode.DownArrow);
                Assert.Same(search.ActorsResults.gameObject, Selected);
                app.Press(KeyCode.RightArrow);
                app.Press(KeyCode.UpArrow);
                Assert.Same(search.EpisodesResults.gameObject, Selected);
                app.Press(KeyCode.Return);

                app.Until(() => RenvetecController.Instance.CurrentSynopsis != null, "the synopsis");
                // The synopsis must hold the result's own button object, not a copy with equal
                // data.
                Assert.Same(search.EpisodesResults.Button, RenvetecController.Instance.CurrentSynopsis.Button);
                // The last GetMedia request must carry the chosen episode's ID.
                Assert.Contains(search.EpisodesResults.Button.Id.ToString(), AppHarness.Server.Received("GetMedia").Last());

                // Escape closes the synopsis, then the results: the menu comes back on the tile it left.
                app.Press(KeyCode.Escape);
                // Both conditions are awaited, so the focus has gone back to the Episodes tile and
                // not only the synopsis closed.
                app.Until(() => RenvetecController.Instance.CurrentSynopsis == null && Selected == search.EpisodesResults.gameObject, "the results again");
                app.Press(KeyCode.Escape);
                UntilMenuFocused(app);
                // `Assert.Same` checks the menu instance itself, so a rebuilt menu would fail even
                // with the same content.
                Assert.Same(mainMenu, RenvetecController.Instance.LastMenuComponent);
                Assert.Same(tile, Selected);
                app.UntilShown("TV Shows");
            }
        }

        // With no title found, the focus starts on the first kind found; a show opens as a menu.
        [Fact]
        public void TheFocusStartsOnTheFirstResultFoundAndAShowOpensItsMenu()
        {
            using (var app = MenuTests.Start())
            {
                MenuTests.SignIn(app);
                var search = Search(app, "example");
                // A kind with no result leaves its tile not interactable, which moves the first
                // focus on to TV shows.
                Assert.False(search.TitlesResults.EngineButton.interactable);
                Assert.Same(search.TvShowsResults.gameObject, Selected);
                app.Press(KeyCode.Return);
                // The wait is for a different menu that is idle, so the show's menu has opened and
                // settled.
                app.Until(() => RenvetecController.Instance.LastMenuComponent != search && RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle, "the show's menu");
                Assert.Contains(AppHarness.Server.Received("Menu"), r => r.Contains(search.TvShowsResults.Button.Id.ToString()));
            }
        }

        // Down until the element of that name, or of the settings row of that ID, is selected.
        private static void DownTo(AppHarness app, string name)
        {
            // `&&` binds tighter than `||`, so the parent check runs only when the name differs. A
            // parent without an `ElementComponent` gives null through `?.` and so no match.
            Func<bool> there = () => Selected != null && (Selected.name == name || Selected.transform.parent != null
                && Selected.transform.parent.gameObject.GetComponent<ElementComponent>()?.UiElement.ID == name);
            // Each poll presses Down at most once and checks again at once, so no extra press
            // happens once the target is reached. If the target is already selected, no key is
            // pressed.
            app.Until(() =>
            {
                if (there()) return true;
                app.Press(KeyCode.DownArrow);
                return there();
            }, name + " selected");
        }

        // With no media folder, the sign-in opens the settings: each row and panel is used with keys.
        [Fact]
        public void SettingsAndTheirPanelsAreUsedWithKeys()
        {
            // The media folder list is emptied in the configuration text, which sends the sign-in
            // to the settings.
            using (var app = MenuTests.Start(MenuTests.Configuration.Replace("[{\"Path\":\"/storage/movies\"}]", "[]")))
            {
                var poster = Path.Combine(AppHarness.DataFolder, "Poster");
                Directory.CreateDirectory(poster);
                // 1536 bytes is 1536 / 1024 = 1.5 KB, the Pictures size the cache screen must
                // show.
                File.WriteAllBytes(Path.Combine(poster, "a.jpg"), new byte[1536]);
                // Sizes count a group's top-level files only; clearing leaves its subfolders.
                Directory.CreateDirectory(Path.Combine(poster, "sub"));
                // This 5000-byte file lies in a subfolder, so it is left out of the 1.5 KB and
                // must survive the clear.
                File.WriteAllBytes(Path.Combine(poster, "sub", "kept.jpg"), new byte[5000]);
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
                // The licence check is destroyed and the application started directly, so the test
                // reaches the settings without a valid licence.
                UnityEngine.Object.Destroy(app.Find<CheckSecurityComponent>().gameObject);
                app.Root.StartApplication();
                app.UntilShown("Update the player");
                app.Press(KeyCode.DownArrow);
                app.Press(KeyCode.Return);
                app.UntilShown("Slideshow speed");
                app.Device.Step(0.05f);
                Assert.Contains("Media Center 1.0.0", app.Screen);
                var configuration = RenvetecBusiness.Instance.Configuration;
                // A function, not a value: each call reads the file again and so sees the latest
                // save.
                Func<string> saved = () => File.ReadAllText(AppHarness.DataFolder + "/configuration.dat");

                // The dropdown: its list, Down to Slow, Return.
                DownTo(app, "SlideshowSpeed");
                app.Press(KeyCode.Return);
                app.UntilShown("Fast");
                app.Press(KeyCode.DownArrow);
                // One Down from the list's first entry, then Return, picks Slow, which is saved as
                // its number 2.
                app.Press(KeyCode.Return);
                Assert.Equal(SlideshowSpeedEnum.Slow, configuration.SlideshowSpeed);
                Assert.Contains("\"SlideshowSpeed\":2", saved());

                // The screen margin: its field opens at 0; a value past the maximum is kept at
                // the maximum, in the field too, even when the slider is already there.
                DownTo(app, "Inputfield");
                var field = Selected.GetComponent<UnityEngine.UI.InputField>();
                // `ToString("F")` gives two decimals in the current culture, the same format the
                // field uses.
                Assert.Equal(0f.ToString("F"), field.text);
                foreach (var typed in new[] { "400", "400", "40" })
                {
                    // As many backspaces as the field holds clear it first. For example, "100.00"
                    // gives six backspaces, then "400" is typed.
                    Input.HostType(new string('\b', field.text.Length) + typed);
                    app.Device.Step(0.05f);
                    app.Press(KeyCode.Return);
                    // "400" is held at 100 twice: the second time the slider is already at the
                    // maximum and the field must still be corrected. "40" is kept as typed.
                    Assert.Equal((typed == "40" ? 40f : 100f).ToString("F"), field.text);
                }
                // The margin typed here is stored as the overscan's Bottom value.
                Assert.Equal(40, configuration.OverscanConfig.Bottom);
                Assert.Contains("\"Bottom\":40", saved());

                // The toggle: Return switches it.
                DownTo(app, "RepeatVideo");
                app.Press(KeyCode.Return);
                // Return flips the toggle and saves at once, with no confirm step.
                Assert.Contains("\"RepeatVideo\":true", saved());

                // The cache manager: each group's name and size; Return clears the pictures.
                DownTo(app, "Cache");
                app.Press(KeyCode.Return);
                app.UntilShown("Animated backgrounds");
                app.Device.Step(0.05f);
                // Pictures must be exactly 1.5 KB. The other groups may be any size, in bytes or
                // with a K, M, G or T prefix.
                Assert.Matches("Pictures\n1.5 KB\nAnimated backgrounds\n[0-9.]+ [KMGT]?B\nSoundtracks\n[0-9.]+ [KMGT]?B\nOther files\n[0-9.]+ [KMGT]?B", app.Screen);
                app.Press(KeyCode.Return);
                // Clearing removes the group's top-level files but keeps the subfolder file, and
                // the size shown drops to 0 B.
                Assert.Empty(Directory.GetFiles(poster));
                Assert.True(File.Exists(Path.Combine(poster, "sub", "kept.jpg")));
                Assert.Contains("Pictures\n0 B", app.Screen);
                // Escape closes the cache panel so `DownTo` can go on through the settings rows.
                app.Press(KeyCode.Escape);

                // The remote commands: Up from the save button to the last row's field, a code typed.
                DownTo(app, "RemoteCommands");
                app.Press(KeyCode.Return);
                app.UntilShown("VOL_MUTE");
                // From the save button, Up selects the last row's field, which holds the command
                // looked up below by `VOL_UP`.
                app.Press(KeyCode.UpArrow);
                Input.HostType("KEY_VOLUMEUP");
                app.Device.Step(0.05f);
                app.Press(KeyCode.Escape);
                // The command is saved only once Escape closes the panel, so the test waits for it
                // instead of asserting at once.
                app.Until(() => configuration.GetCustomRemoteCommands("VOL_UP") == "KEY_VOLUMEUP", "the command saved");
                Assert.Contains("KEY_VOLUMEUP", saved());

                // The share: a wrong address is refused, a right one shared with the cloud and mailed.
                DownTo(app, "Share");
                // The first address has no `@` and must be refused after the panel closes. The
                // second goes through.
                foreach (var address in new[] { "friend", "friend@example.org" })
                {
                    app.Press(KeyCode.Return);
                    app.UntilShown("Send an e-mail");
                    Input.HostType(address);
                    app.Device.Step(0.05f);
                    app.Press(KeyCode.DownArrow);
                    app.Press(KeyCode.Return);
                    // The panel closes in both cases, so the refusal is told apart only by its
                    // message.
                    app.Until(() => RenvetecController.Instance.CanvasContextual.GetComponentInChildren<AddShareMobileComponent>() == null, "the share closed");
                    if (!address.Contains("@")) app.UntilShown("Please enter a valid e-mail address.");
                }
                app.Until(() => app.Device.UrlsOpened.Any(), "the share mail");
                // `Single()` shows that only the valid address reached the server.
                Assert.Contains("\"Email\":\"friend@example.org\"", AppHarness.Server.Received("Share").Single());
                // In the mail link, the `@` is encoded as `%40` and the spaces as `%20`.
                Assert.StartsWith("mailto:friend%40example.org?subject=Collection%20sharing", app.Device.UrlsOpened.Single());
                Assert.Contains("collection%20Movies%20of%20the%20server%20127.0.0.1.", app.Device.UrlsOpened.Single());
            }
        }
    }
}
