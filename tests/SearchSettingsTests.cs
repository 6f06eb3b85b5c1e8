using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.Elements;
using Assets.Scripts.Components.Search;
using Assets.Scripts.Components.Settings;
using Assets.Scripts.Components.Standalone;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Components.Layout;
using UnityEngine.UI;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SearchSettingsTests
    {
        // Behind the licence check, as the check would go on: the media center on the server stand-in.
        private static void StartMediaCenter(AppHarness app)
        {
            app.Until(() => app.Root.GetComponent<NavigationController>() != null, "the application context");
            var configuration = RenvetecBusiness.Instance.Configuration;
            if (string.IsNullOrEmpty(configuration.Ip)) { configuration.Ip = "127.0.0.1"; configuration.Port = 8585; }
            app.Root.StartApplication();
            app.Until(() => app.Find<SimpleConfirmPopup>() != null, "the update offer");
            app.Find<SimpleConfirmPopup>().NoButton.onClick.Invoke();
            app.Until(() => RenvetecController.Instance != null && AuthSequence.Instance != null && AuthSequence.Instance.IsRunning, "the sign-in");
            SimpleFlexibleQuestionPopupComponent tips = null;
            app.Until(() =>
            {
                // With no library folder the sign-in shows the settings: the user leaves them.
                var folders = RenvetecController.Instance.CanvasContextual.GetComponentInChildren<SettingsViewComponent>();
                if (folders != null) Object.Destroy(folders.gameObject);
                return (tips = RenvetecController.Instance.CanvasContextual.GetComponentInChildren<SimpleFlexibleQuestionPopupComponent>()) != null;
            }, "the new-menu tips");
            tips.DestroyThis();
            app.Until(() => !AuthSequence.Instance.IsRunning, "the end of the sign-in");
        }

        private static void UntilMenuFocused(AppHarness app)
        {
            app.Until(() => RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle && RenvetecController.Instance.LastMenuComponent != null
                && NavigationController.Instance.HasFocus(RenvetecController.Instance.LastMenuComponent.View), "the menu with the focus");
        }

        private static GameObject Selected { get { return NavigationController.Instance.CurrentSelected; } }

        // From the main menu, Up reaches the top bar's search field; the text typed, Return searches.
        private static SearchRootComponent Search(AppHarness app, string text)
        {
            UntilMenuFocused(app);
            app.UntilShown("TV Shows");
            app.Press(KeyCode.UpArrow);
            Assert.Same(StandaloneTopBarComponent.Instance.Search.SearchInput.gameObject, Selected);
            app.Press(KeyCode.Return);
            Assert.Empty(AppHarness.Server.Received("Search"));
            Input.HostType(text);
            app.Device.Step(0.05f);
            app.Press(KeyCode.Return);
            SearchRootComponent search = null;
            app.Until(() => (search = RenvetecController.Instance.LastMenuComponent as SearchRootComponent) != null && search.IsReady, "the search results");
            Assert.Contains("\"Text\":\"" + text + "\"", AppHarness.Server.Received("Search").Single());
            return search;
        }

        [Fact]
        public void SearchFromTheMenuShowsTheResultsByKindAndOpensTheChosenOne()
        {
            using (var app = MenuTests.Start())
            {
                MenuTests.SignIn(app);
                var search = Search(app, "e");
                app.UntilShown("Directors");
                Assert.Equal(new[] { "Titles", "TV shows", "Episodes", "Actors", "Directors" }, search.GetComponentsInChildren<ResultTabComponent>().Select(k => k.HeaderValue.text));
                Assert.Equal(new[] { "The Long Road", "Example Show", "Second Step", "Ann Example", "Carl Director" },
                    new[] { search.TitlesResults, search.TvShowsResults, search.EpisodesResults, search.ActorsResults, search.DirectorsResults }.Select(k => k.Button.Text));
                Assert.Equal(415.4f, search.LeftContainer.minWidth, 1);
                Assert.Same(search.TitlesResults.gameObject, Selected);

                app.Press(KeyCode.RightArrow);
                Assert.Same(search.TvShowsResults.gameObject, Selected);
                app.Press(KeyCode.DownArrow);
                Assert.Same(search.ActorsResults.gameObject, Selected);
                app.Press(KeyCode.RightArrow);
                app.Press(KeyCode.UpArrow);
                Assert.Same(search.EpisodesResults.gameObject, Selected);
                app.Press(KeyCode.Return);

                app.Until(() => RenvetecController.Instance.CurrentSynopsis != null, "the synopsis");
                Assert.Same(search.EpisodesResults.Button, RenvetecController.Instance.CurrentSynopsis.Button);
                Assert.Contains(search.EpisodesResults.Button.Id.ToString(), AppHarness.Server.Received("GetMedia").Last());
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
                Assert.False(search.TitlesResults.EngineButton.interactable);
                Assert.Same(search.TvShowsResults.gameObject, Selected);
                app.Press(KeyCode.Return);
                app.Until(() => RenvetecController.Instance.LastMenuComponent != search && RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle, "the show's menu");
                Assert.Contains(AppHarness.Server.Received("Menu"), r => r.Contains(search.TvShowsResults.Button.Id.ToString()));
            }
        }

        private static T Open<T>(AppHarness app, Component parent) where T : Component
        {
            T view = null;
            app.Until(() => (view = parent.GetComponentInChildren<T>()) != null, typeof(T).Name);
            app.Device.Step(0.05f);
            return view;
        }

        private static string Value(Component line) { return line.GetComponentsInChildren<Text>().First(t => t.name == "_valueText").text; }

        [Fact]
        public void SettingsRowsReachTheirActionsAndOpenThePanels()
        {
            using (var app = new AppHarness())
            {
                StartMediaCenter(app);
                var poster = Path.Combine(AppHarness.DataFolder, "Poster");
                Directory.CreateDirectory(poster);
                File.WriteAllBytes(Path.Combine(poster, "a.jpg"), new byte[1536]);
                var controller = RenvetecController.Instance;
                controller.StartCoroutine(controller.ShowSettingsCoroutine(null));
                var settings = Open<SettingsViewComponent>(app, controller.CanvasContextual.transform);
                Assert.Contains("Media Center 1.0.0", app.Screen);
                Assert.Contains("Settings", app.Screen);
                var buttons = settings.GetComponentsInChildren<ButtonElementComponent>().ToDictionary(k => k.UiElement.ID);

                buttons["SlideshowSpeed"].Button.onClick.Invoke();
                app.Root.Canvas.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == "Slow").onClick.Invoke();
                settings.GetComponentInChildren<SliderComponent>().Slider.value = 40;
                settings.GetComponentInChildren<ToggleComponent>().Toggle.isOn = true;
                var configuration = RenvetecBusiness.Instance.Configuration;
                Assert.Equal(SlideshowSpeedEnum.Slow, configuration.SlideshowSpeed);
                Assert.Equal(40, configuration.OverscanConfig.Bottom);
                Assert.Contains("\"RepeatVideo\":true", File.ReadAllText(AppHarness.DataFolder + "/configuration.dat"));

                buttons["Cache"].Button.onClick.Invoke();
                var cache = Open<CacheManagerComponent>(app, settings);
                var images = cache.GetComponentsInChildren<LineComponent>().First(k => k.name == "_imagesLine");
                Assert.Equal("1.5 KB", Value(images));
                cache.ClearCache(images);
                app.Device.Step(0.05f);
                Assert.Equal("0 B", Value(images));
                Assert.Empty(Directory.GetFiles(poster));

                buttons["RemoteCommands"].Button.onClick.Invoke();
                var commands = Open<EditCustomRemoteCommandsComponent>(app, settings);
                Assert.Equal(new[] { "VOL_DOWN", "VOL_MUTE", "VOL_UP" }, commands.GetComponentsInChildren<CustomRemoteCommandComponent>().Select(k => k.Label.text));
                commands.GetComponentsInChildren<CustomRemoteCommandComponent>().Last().Inputfield.text = "KEY_VOLUMEUP";
                Object.Destroy(commands.gameObject);
                app.Device.Step(0.05f);
                Assert.Equal("KEY_VOLUMEUP", configuration.GetCustomRemoteCommands("VOL_UP"));

                buttons["Share"].Button.onClick.Invoke();
                var share = Open<AddShareMobileComponent>(app, settings);
                share.emailInput.text = "friend@example.org";
                share.OnSubmit();
                app.Until(() => app.Device.UrlsOpened.Any(), "the share mail");
                Assert.StartsWith("mailto:friend%40example.org?subject=Collection%20sharing", app.Device.UrlsOpened.Single());
                Assert.Null(settings.GetComponentInChildren<AddShareMobileComponent>());
            }
        }

        // Sizes count the top-level files of a group only; clearing leaves subfolders alone.
        [Theory]
        [InlineData(new[] { 1536 }, "1.5 KB")]
        [InlineData(new[] { 100, 24 }, "124 B")]
        [InlineData(new[] { 1048576, 524288 }, "1.5 MB")]
        [InlineData(new int[0], "0 B")]
        public void CacheSizesCountTopLevelFilesOnly(int[] sizes, string shown)
        {
            using (var app = new AppHarness())
            {
                app.Until(() => app.Root.GetComponent<NavigationController>() != null, "the application context");
                var folder = Path.Combine(AppHarness.DataFolder, "Soundtracks");
                Directory.CreateDirectory(Path.Combine(folder, "sub"));
                File.WriteAllBytes(Path.Combine(folder, "sub", "kept.mp3"), new byte[5000]);
                for (var i = 0; i < sizes.Length; i++) File.WriteAllBytes(Path.Combine(folder, i + ".mp3"), new byte[sizes[i]]);
                var cache = new GameObject("Cache").AddComponent<CacheManagerComponent>();
                app.Device.Step(0.05f);
                var line = cache.GetComponentsInChildren<LineComponent>().First(k => k.name == "_soundtracksLine");
                Assert.Equal(shown, Value(line));

                cache.ClearCache(line);
                Assert.Equal("0 B", Value(line));
                Assert.True(File.Exists(Path.Combine(folder, "sub", "kept.mp3")));
            }
        }

        // The slider and its decimal field follow each other, within the slider's range.
        [Theory]
        [InlineData(false, "7.5", 7.5f, "7.50")]
        [InlineData(false, "42", 10f, "10.00")]
        [InlineData(true, "3.6", 4f, "4.00")]
        public void SliderAndFieldFollowEachOther(bool wholeNumbers, string typed, float value, string field)
        {
            using (var app = new AppHarness())
            {
                app.Until(() => app.Root.GetComponent<NavigationController>() != null, "the application context");
                var changes = new List<float>();
                var row = new GameObject("Row").AddComponent<SliderComponent>();
                row.UiElement = new SliderUiElement { MinValue = 0, MaxValue = 10, Value = 3, IntValuesOnly = wholeNumbers, OnValueChanged = changes.Add };
                app.Device.Step(0.05f);
                Assert.Equal("3.00", row.Inputfield.text);
                Assert.Equal("0.00", row.MinValueCaption.text);

                row.Inputfield.Select();
                Input.HostType("\b\b\b\b" + typed);
                app.Device.Step(0.05f);
                app.Press(KeyCode.Return);

                Assert.Equal(value, row.Slider.value);
                Assert.Equal(field, row.Inputfield.text);
                Assert.Equal(value, changes.Last());
                row.Slider.value = 1;
                Assert.Equal("1.00", row.Inputfield.text);
            }
        }

        [Theory]
        [InlineData(true, "New group")]
        [InlineData(false, null)]
        public void InputPopupGivesTheTextOrNothing(bool validate, string expected)
        {
            using (var app = new AppHarness())
            {
                app.Until(() => app.Root.GetComponent<NavigationController>() != null, "the application context");
                SimpleInputFieldPopupComponent popup = null;
                app.Root.StartCoroutine(Assets.Scripts.Prefabs.Instance.InstanciateAssetBundleView<SimpleInputFieldPopupComponent>("ContextualViews/PopupWindows/SimpleInputFieldPopup", app.Root.Canvas.gameObject, k => popup = k));
                app.Until(() => popup != null, "the input popup");
                string text = null;
                var cancelled = false;
                popup.SetTitle("Name");
                popup.OnValidate += k => text = k;
                popup.OnCancel += () => cancelled = true;
                popup.GetComponentInChildren<InputField>().text = "New group";
                if (validate) popup.ClickValidate(); else popup.ClickCancel();
                app.Device.Step(0.05f);

                Assert.Equal(expected, text);
                Assert.Equal(!validate, cancelled);
                Assert.Null(app.Find<SimpleInputFieldPopupComponent>());
            }
        }

        [Fact]
        public void CastMemberLineShowsTheNameAndTheJob()
        {
            using (var app = new AppHarness())
            {
                var cast = new GameObject("Cast").AddComponent<LayoutGridHandler>();
                cast.transform.SetParent(app.Root.Canvas.transform, false);
                var line = new GameObject("Line").AddComponent<MemberLineComponent>();
                line.transform.SetParent(cast.transform, false);
                line.Init(cast, "Ann Example", "Actor");
                app.Device.Step(0.05f);
                Assert.Contains("Ann Example\nActor", app.Screen);
            }
        }
    }
}
