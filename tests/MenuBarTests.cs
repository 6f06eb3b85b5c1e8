using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.EditMedia;
using Assets.Scripts.Components.Security;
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
        private static readonly Guid LongRoad = new Guid("30000000-0000-0000-0000-000000000001");

        // Behind the licence check (as the check would): the menu bar and the media-center
        // controller on the server stand-in, until the controller is idle.
        private static AppHarness Open(bool mainMenu = false)
        {
            // With a stored configuration (MenuTests'), sign-in ends at the main menu.
            var app = mainMenu ? MenuTests.Start() : new AppHarness();
            // The collection as the data folder has it (a failed run may have changed it).
            AppHarness.Server.Reload();
            app.Until(() => RootController.Instance != null && RenvetecBusiness.Instance != null, "the root");
            if (mainMenu)
            {
                // Past the language choice, the licence check runs: StartApplication stands for it.
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
                UnityEngine.Object.Destroy(app.Find<CheckSecurityComponent>().gameObject);
            }
            RenvetecBusiness.Instance.Configuration.Ip = "127.0.0.1";
            RenvetecBusiness.Instance.Configuration.Port = 8585;
            app.Root.StartApplication();
            app.UntilShown("Update the player");
            app.Press(KeyCode.DownArrow);
            app.Press(KeyCode.Return);
            app.Until(() => RenvetecController.Instance != null && RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle, "the controller");
            return app;
        }

        // A movie tile's context, as ButtonComponent builds it.
        private static MenuBarContextHolder MovieTile()
        {
            var holder = new GameObject("tile").AddComponent<MenuBarContextHolder>();
            holder.ContextType = MenuBarContextsEnum.MovieButton;
            holder.Source = AppHarness.Server.FindButton(LongRoad).ToObject<Button>();
            return holder;
        }

        private static string[] ItemLabels(CrossBarComponent bar)
        {
            return bar.GetComponentsInChildren<CrossBarElementComponent>(true)
                .Select(e => e.GetComponentsInChildren<Text>(true).First(t => t.name == "_label").text).ToArray();
        }

        // The menu key on the focused tile of the movies menu, once the menu is idle with the focus.
        private static void MenuKey(AppHarness app, CrossBarComponent bar)
        {
            UntilMenuFocused(app);
            Input.HostButton("Options");
            app.Until(() => ItemLabels(bar).Length == 10, "the media panel's items");
            app.Device.Step(0.05f);
        }

        private static void UntilMenuFocused(AppHarness app)
        {
            app.Until(() => RenvetecController.Instance.ControllerState == RenvetecControllerState.Idle && RenvetecController.Instance.LastMenuComponent != null
                && NavigationController.Instance.HasFocus(RenvetecController.Instance.LastMenuComponent.View), "the menu with the focus");
        }

        [Fact]
        public void TheBarOnAMovieTileShowsItsOptionsMarksItSeenAndDeletesIt()
        {
            using (var app = Open(true))
            {
                var bar = (CrossBarComponent)app.Root.MenuBar;
                app.UntilShown("Movies");
                app.Press(KeyCode.Return);
                app.UntilShown("The Long Road");
                MenuKey(app, bar);

                Assert.Equal(new[] { "Seen", "Not seen", "Edit", "Download subtitles", "Bonus videos", "Identify",
                    "Change the picture", "Group", "Edit the categories", "Delete" }, ItemLabels(bar));
                Assert.Contains("Media", app.Screen);

                app.Press(KeyCode.Return);
                app.Until(() => (int?)AppHarness.Server.FindMedia(LongRoad)["SeenState"] == (int)SeenState.Seen, "the seen state on the server");
                Assert.False(bar.IsVisible);
                app.Until(() => RenvetecController.Instance.LastMenuComponent.GetButton(LongRoad).SeenState == SeenState.Seen, "the tile seen");

                // Up from the first item wraps to the last: Delete, then Yes in its confirm box.
                MenuKey(app, bar);
                app.Press(KeyCode.UpArrow);
                app.Press(KeyCode.Return);
                app.UntilShown("Yes");
                app.Press(KeyCode.Return);
                app.Until(() => AppHarness.Server.FindMedia(LongRoad) == null, "the deletion on the server");
                app.Until(() => !app.Screen.Contains("The Long Road"), "the tile gone");
                AppHarness.Server.Reload();
            }
        }

        // At the licence check the application does not run yet: no bar, the menu key opens nothing.
        [Fact]
        public void TheMenuKeyOpensNothingBeforeTheApplication()
        {
            using (var app = MenuTests.Start())
            {
                app.Until(() => app.Find<CheckSecurityComponent>() != null, "the licence check");
                Input.HostButton("Options");
                for (var i = 0; i < 10; i++) app.Device.Step(0.05f);
                Assert.Null(app.Find<Assets.Scripts.Components.ContextMenuComponent>());
            }
        }

        private static SlideItemButtonComponent[] SlideItems(CrossBarComponent bar)
        {
            return bar.GetComponentsInChildren<SlideItemButtonComponent>(true);
        }

        // A touch on a slide item: the pointer over its touch button, pressed and released.
        private static void Touch(AppHarness app, SlideItemButtonComponent item)
        {
            item.TouchButton.OnPointerEnter(null);
            Input.HostMouseButton(0, true);
            app.Device.Step(0.05f);
            Input.HostMouseButton(0, false);
            app.Device.Step(0.05f);
            app.Device.Step(0.05f);
        }

        [Fact]
        public void TheSlideItemsShowThePanelsOptionsAndATouchRunsOne()
        {
            using (var app = Open(true))
            {
                var bar = (CrossBarComponent)app.Root.MenuBar;
                // Touches count only in the view with the focus: the bar takes it from the main menu.
                UntilMenuFocused(app);
                bar.Toogle(MovieTile());
                app.Until(() => ItemLabels(bar).Length == 10, "the media panel's items");
                app.Device.Step(0.05f);
                Assert.Equal(ItemLabels(bar), SlideItems(bar).Select(i => i.ValueText.text));

                Touch(app, SlideItems(bar).Single(i => i.ValueText.text == "Seen"));
                app.Until(() => (int?)AppHarness.Server.FindMedia(LongRoad)["SeenState"] == (int)SeenState.Seen, "the seen state on the server");
                app.Until(() => SlideItems(bar).Length == 0, "the slide items gone with the bar");

                // The display panel, right of the media panel: its toggle switches the setting.
                bar.Toogle(MovieTile());
                app.Until(() => ItemLabels(bar).Length == 10, "the media panel's items");
                app.Device.Step(0.05f);
                app.Press(KeyCode.RightArrow);
                app.Until(() => SlideItems(bar).Any(i => i is SlideItemToggleComponent), "the display panel's toggles");
                app.Device.Step(0.05f);
                Touch(app, SlideItems(bar).Single(i => i.Context.Label == "ContextMenu.ToggleAutoUseFourCC"));
                Assert.True(RenvetecBusiness.Instance.Configuration.AutoUseFourCC);
                AppHarness.Server.Reload();
            }
        }

        // The media panel of a movie tile: what each mode and state keeps.
        [Theory]
        [InlineData(RenvetecBehaviourModeEnum.Standard, false, "ContextMenu.Seen ContextMenu.UnSeen ContextMenu.Edit ContextMenu.DownloadSubtitle ContextMenu.YoutubeBonusContent CrossBar.SCRAP ContextMenu.ChangePicture Groups.GroupItem ContextMenu.EditCategoryLinks ContextMenu.Delete")]
        [InlineData(RenvetecBehaviourModeEnum.Integrator, false, "ContextMenu.Seen ContextMenu.UnSeen ContextMenu.Edit ContextMenu.DownloadSubtitle ContextMenu.YoutubeBonusContent CrossBar.SCRAP")]
        [InlineData(RenvetecBehaviourModeEnum.ReadOnly, false, "")]
        [InlineData(RenvetecBehaviourModeEnum.Standard, true, "")]
        public void MovieTileOptionsFollowModeAndState(RenvetecBehaviourModeEnum mode, bool offline, string expected)
        {
            using (var app = Open())
            {
                RenvetecBusiness.Instance.CurrentBehaviour = mode;
                RenvetecBusiness.Instance.Configuration.IsOffline = offline;

                app.Root.MenuBar.Context = MenuBarContexts.Get(MenuBarContextsEnum.MovieButton);
                var media = app.Root.MenuBar.Context.Panels.First(p => p.Title == "CrossBar.Media");

                Assert.Equal(expected, string.Join(" ", media.Items.Where(i => i.IsVisible == null || i.IsVisible()).Select(i => i.Label)));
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
            using (var app = Open())
            {
                RenvetecBusiness.Instance.CurrentBehaviour = mode;
                RenvetecBusiness.Instance.Configuration.IsOffline = offline;

                var panel = MenuBarContexts.Get(MenuBarContextsEnum.MenuView).Panels.First(p => p.Title == "CrossBar.Application");

                Assert.Equal(expected, string.Join(" ", panel.Items.Where(i => i.IsVisible == null || i.IsVisible()).Select(i => i.Label)));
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
            for (var i = 0; i < 50; i++) app.Device.Step(0.05f);
        }

        [Fact]
        public void TypedDigitsAreSavedAsTheMediaDuration()
        {
            using (var app = Open())
            {
                var bar = (CrossBarComponent)app.Root.MenuBar;
                bar.Toogle(MovieTile());
                app.Until(() => ItemLabels(bar).Length == 10, "the media panel's items");
                app.Device.Step(0.05f);
                app.Press(KeyCode.DownArrow);
                app.Press(KeyCode.DownArrow);
                bar.OnSubmit();
                app.Until(() => app.Find<EditMediaComponent>() != null, "the edit view");
                app.UntilShown("1:42");

                app.Find<EditMediaComponent>().EditDuration();
                app.Until(() => app.Find<DurationPopupComponent>() != null, "the duration popup");
                app.Device.Step(0.05f);
                TypeDigits(app, "145");
                app.Find<DurationPopupComponent>().Save();

                app.Until(() => (int?)AppHarness.Server.FindButton(LongRoad)["Duration"] == 6300, "the duration on the server");
                app.UntilShown("1:45");
                AppHarness.Server.Reload();
            }
        }

        // A 5th digit ends the sequence (3 hour digits), so a 6th starts a new one; minutes over
        // 59 become 59.
        [Theory]
        [InlineData("145", 1 * 3600 + 45 * 60)]
        [InlineData("12345", 123 * 3600 + 45 * 60)]
        [InlineData("123456", 6 * 60)]
        [InlineData("199", 3600 + 59 * 60)]
        [InlineData("7", 7 * 60)]
        public void DurationDigits(string digits, int seconds)
        {
            using (var app = Open())
            {
                DurationPopupComponent popup = null;
                app.Root.StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<DurationPopupComponent>("ContextualViews/EditMedia/DurationPopup", app.Root.Canvas.gameObject, p => popup = p));
                app.Until(() => popup != null, "the popup");
                int? saved = null;
                popup.OnSave += v => saved = v;
                app.Device.Step(0.05f);

                TypeDigits(app, digits);
                popup.Save();

                Assert.Equal(seconds, saved);
                popup.Unregister();
            }
        }

        // The third digit ends a rating (a 4th starts a new one); over 100 is saved as 100.
        [Theory]
        [InlineData("85", 85)]
        [InlineData("250", 100)]
        [InlineData("100", 100)]
        [InlineData("1234", 4)]
        public void RatingDigits(string digits, int rating)
        {
            using (var app = Open())
            {
                NotePopupComponent popup = null;
                app.Root.StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<NotePopupComponent>("ContextualViews/EditMedia/NotePopup", app.Root.Canvas.gameObject, p => popup = p));
                app.Until(() => popup != null, "the popup");
                int? saved = null;
                popup.OnSave += v => saved = v;
                app.Device.Step(0.05f);

                TypeDigits(app, digits);
                popup.Save();

                Assert.Equal(rating, saved);
                popup.Unregister();
            }
        }
    }
}
