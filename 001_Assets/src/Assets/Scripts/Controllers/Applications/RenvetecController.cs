using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Background;
using Assets.Scripts.Components.Backstage;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.MireVideo;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Components.Synopsis;
using Assets.Scripts.Components.Trinnov;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.Popups;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;
using Button = Renvetec.Api.Common.Button;
using ErrorCode = Renvetec.Api.Common.ErrorCode;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// The media center: the menus read from the media server, opened one over the other, the
    /// synopsis of a media, and the shared pieces they use (backgrounds, sort, sprite buffer,
    /// media info workers).
    /// </summary>
    public class RenvetecController : AbstractApplicationController
    {
        private const string MenuViewsPath = "ContextualViews/Menus/";
        private const string DefaultMenuView = "ContextualViews/Menus/Menu";
        private const string ShowcaseMenuView = "ContextualViews/Menus/Showcase";
        private const string SynopsisView = "ContextualViews/Synopsis/Synopsis";
        private const string VideoPlayerView = "ContextualViews/VideoPlayer/VideoPlayer";
        private const string SettingsView = "ContextualViews/Settings/Settings";
        private const string TaskListView = "ContextualViews/Tasks/TaskList";
        private const string QuestionView = "ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup";
        private const string NewMenuInfoSequence = "NewMenuInfo";
        private const string MireVideoView = "ContextualViews/MireVideo/MireVideo";
        private const string TrinnovView = "ContextualViews/Trinnov/Trinnov";

        public GameObject CanvasContextual;
        public GameObject CanvasScaler;
        public BackgroundsSwapperComponent BackgroundManager;
        public BackgroundManagerComponent OverlayManager;
        public MediaInfoWorkerComponent MediaInfoWorker;
        public GetMediaInfoJavaComponent getMediaInfo;
        public VirtualRemoteComponent VirtualRemote;
        public SortComponent SortComponent;
        public StageDirectorComponent StageDirector;

        private readonly List<AbstractMenuComponent> _screens = new List<AbstractMenuComponent>();
        private AuthSequence _authSequence;
        private readonly HashSet<MenuComponent> _groupMenus = new HashSet<MenuComponent>();
        private readonly Dictionary<string, Sprite> _spriteBuffer = new Dictionary<string, Sprite>();
        private MireVideoComponent _mireVideo;
        private TrinnovComponent _trinnov;

        public static RenvetecController Instance { get; private set; }

        /// <summary>
        /// The menu shown last (under any synopsis): a menu, or the showcase main menu.
        /// </summary>
        public AbstractMenuComponent LastMenuComponent { get; private set; }

        public SynopsisComponent CurrentSynopsis { get; private set; }

        /// <summary>
        /// True while the menu shown is the content of a group.
        /// </summary>
        public bool InGroup { get; private set; }

        public RenvetecControllerState ControllerState { get; private set; }

        /// <summary>
        /// True once this controller's sign-in has ended without error.
        /// </summary>
        public bool IsSignedIn { get; private set; }

        public SoundtrackHelper SoundtrackHelper { get; private set; }

        /// <summary>
        /// The server's task state as last read by GetApplicationState.
        /// </summary>
        public StateResult CurrentState
        {
            get { return ClientTasksController.LastState; }
        }

        private void Awake()
        {
            Instance = this;
            SoundtrackHelper = new SoundtrackHelper(SoundtrackVolumeEnum.Medium);
            ControllerState = RenvetecControllerState.Idle;
        }

        /// <summary>
        /// Signs in: the sign-in steps load the theme, check the server and open the main menu.
        /// </summary>
        private void Start()
        {
            _authSequence = AuthSequence.Instance;
            _authSequence.OnSequenceEnded += OnSignInEnded;
            _authSequence.StartSequence();
        }

        private void OnDestroy()
        {
            if (_authSequence != null)
            {
                _authSequence.OnSequenceEnded -= OnSignInEnded;
            }

            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void OnSignInEnded(ConnectErrorEnum error)
        {
            IsSignedIn = error == ConnectErrorEnum.None;
            if (error != ConnectErrorEnum.None)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("LogInPopup.Failed"), NotificationType.Error);
            }
            else if (RenvetecBusiness.Instance.Settings.MainMenuVariation == MainMenuVariation.showcase.ToString()
                || RenvetecBusiness.Instance.Settings.MainMenuVariation == MainMenuVariation.GoogleTV.ToString())
            {
                // The sign-in loads no menu for these variations: their main menu is the showcase,
                // whose focus the menu bar's module entries read.
                StartCoroutine(LoadShowcaseMenu());
            }
        }

        #region Menus

        /// <summary>
        /// Position of the screen (menu or synopsis) on that object in the stack of open screens;
        /// -1 when it is not open.
        /// </summary>
        public int GetMenuIndex(GameObject screen)
        {
            return _screens.FindIndex(k => k != null && k.gameObject == screen);
        }

        /// <summary>
        /// Opens the main menu of the collection.
        /// </summary>
        public void LoadMainMenu()
        {
            StartCoroutine(LoadMenuCoroutine(Guid.Empty, MenuType.Top, false));
        }

        /// <summary>
        /// Opens the entry of that name of the top menu (read with the given type) as a menu.
        /// </summary>
        public IEnumerator LoadMenuByName(MenuName name, MenuType menuType)
        {
            MenuResult top = null;
            yield return StartCoroutine(RenvetecClient.GetMenu(Guid.Empty, menuType, RenvetecBusiness.Instance.IsParentalControlActive, result => top = result));

            if (top == null || top.Menu == null || top.Menu.Buttons == null)
            {
                yield break;
            }

            var entry = top.Menu.Buttons.FirstOrDefault(k => k != null && string.Equals(k.Text, name.ToString(), StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                yield return StartCoroutine(ShowMenu(top.Menu, menuType, false));
                yield break;
            }

            yield return StartCoroutine(LoadMenuCoroutine(entry.Id, MenuType.Menu, false));
        }

        /// <summary>
        /// Opens the showcase main menu: a module an entry of the top menu, its items as tiles.
        /// </summary>
        public IEnumerator LoadShowcaseMenu()
        {
            MenuResult top = null;
            yield return StartCoroutine(RenvetecClient.GetMenu(Guid.Empty, MenuType.Top, RenvetecBusiness.Instance.IsParentalControlActive, result => top = result));

            ShowcaseMenuComponent showcase = null;
            if (top != null && top.Menu != null && top.Menu.Buttons != null)
            {
                yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<ShowcaseMenuComponent>(ShowcaseMenuView, CanvasScaler != null ? CanvasScaler : Canvas, result => showcase = result));
            }

            if (showcase == null)
            {
                yield break;
            }

            showcase.Menu = top.Menu;
            _screens.Add(showcase);
            LastMenuComponent = showcase;
            foreach (var entry in top.Menu.Buttons)
            {
                MenuResult module = null;
                yield return StartCoroutine(RenvetecClient.GetMenu(entry.Id, MenuType.Menu, RenvetecBusiness.Instance.IsParentalControlActive, result => module = result));
                if (module != null && module.Menu != null && module.Menu.Buttons != null)
                {
                    showcase.AddModule(entry.Id, module.Menu.Buttons.Select(k => new ShowcaseModuleElement { Title = k.Text, Image = k.Icon, Media = k }).ToList());
                }
            }

            var first = showcase.GetComponentInChildren<ScrollListElementShowcaseModule>();
            showcase.View = showcase.GetComponent<ViewComponent>();
            showcase.View.SelectedElement = first != null ? first.gameObject : null;
            showcase.FadeIn();
            showcase.OnFadeInCompleted();
        }

        public void ShowTrinnovFolderMenu(Menu menu)
        {
            StartCoroutine(ShowMenu(menu, MenuType.Menu, false));
        }

        public void ShowMireVideoFolderMenu(Menu menu)
        {
            StartCoroutine(ShowMenu(menu, MenuType.Menu, false));
        }

        /// <summary>
        /// Shows a menu built or read elsewhere (search results) over the screens open.
        /// </summary>
        internal void ShowMenu(Menu menu)
        {
            StartCoroutine(ShowMenu(menu, MenuType.Menu, false));
        }

        public void FadeOutLastMenu()
        {
            if (LastMenuComponent != null)
            {
                LastMenuComponent.FadeOut();
            }
        }

        public void FadeInLastMenu()
        {
            if (LastMenuComponent == null)
            {
                return;
            }

            LastMenuComponent.FadeIn();
            // A menu that still has the focus keeps the element selected now.
            if (LastMenuComponent.View != null && !NavigationController.Instance.HasFocus(LastMenuComponent.View))
            {
                LastMenuComponent.View.FocusIn();
            }
        }

        /// <summary>
        /// Shows only the screen at that index, and draws only its stages.
        /// </summary>
        public void SetActiveMenus(int index)
        {
            StageComponentsOf(index);

            for (var i = 0; i < _screens.Count; i++)
            {
                var menu = _screens[i] as MenuComponent;
                if (menu != null)
                {
                    menu.SetActive(i == index);
                }
            }
        }

        /// <summary>
        /// Closes the screen on top (the synopsis, or the last menu when it is not the first one)
        /// and shows the one under it again.
        /// </summary>
        public void GoToPreviousMenu()
        {
            if (CurrentSynopsis != null)
            {
                CloseSynopsis(CurrentSynopsis);
                return;
            }

            if (LastMenuComponent == null || _screens.Count < 2)
            {
                return;
            }

            var closed = LastMenuComponent;
            _screens.Remove(closed);
            Destroy(closed.gameObject);

            LastMenuComponent = _screens.LastOrDefault(k => !(k is SynopsisComponent));
            var lastMenu = LastMenuComponent as MenuComponent;
            if (lastMenu != null && lastMenu.Menu != null)
                InitSort(lastMenu.Menu.Id.ToString(), lastMenu);
            _groupMenus.Remove(closed as MenuComponent);
            InGroup = lastMenu != null && _groupMenus.Contains(lastMenu);
            FadeInLastMenu();
        }

        public void InitSort(string menuName, MenuComponent menu)
        {
            SortComponent.Init(menuName, menu);
        }

        private IEnumerator LoadMenuCoroutine(Guid menuId, MenuType menuType, bool inGroup)
        {
            ControllerState = RenvetecControllerState.LoadingMenu;

            MenuResult menuResult = null;
            yield return StartCoroutine(RenvetecClient.GetMenu(menuId, menuType, RenvetecBusiness.Instance.IsParentalControlActive, result => menuResult = result));

            if (menuResult == null || menuResult.Menu == null)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ActionFailed"), NotificationType.Error);
                ControllerState = RenvetecControllerState.Idle;
                FadeInLastMenu();
                yield break;
            }

            yield return StartCoroutine(ShowMenu(menuResult.Menu, menuType, inGroup));
        }

        /// <summary>
        /// Creates the view of the menu (the one of its code, or the default one) over the screens
        /// already open, and gives it the focus.
        /// </summary>
        private IEnumerator ShowMenu(Menu menu, MenuType menuType, bool inGroup)
        {
            ControllerState = RenvetecControllerState.LoadingMenu;

            MenuComponent view = null;
            Action<MenuComponent> onLoaded = result =>
            {
                view = result;
                if (view != null)
                {
                    view.MenuType = menuType;
                    view.Menu = menu;
                    view.View = view.GetComponent<ViewComponent>();
                }
            };

            var parent = CanvasScaler != null ? CanvasScaler : Canvas;
            if (Resources.Load<GameObject>(MenuViewsPath + menu.Code) != null)
            {
                yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView(MenuViewsPath + menu.Code, parent, onLoaded));
            }
            else
            {
                yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView(DefaultMenuView, parent, onLoaded));
            }

            if (view == null)
            {
                ControllerState = RenvetecControllerState.Idle;
                FadeInLastMenu();
                yield break;
            }

            FadeOutLastMenu();

            if (view.View != null && (menu.Code == MenuCode.MireVideo || menu.Code == MenuCode.Trinnov))
            {
                // Escape leaves the folder instead of the menu view's own way back.
                view.View.OnCancel = new UnityEngine.Events.UnityEvent();
                view.View.OnCancel.AddListener(LeaveFolder);
            }

            _screens.Add(view);
            LastMenuComponent = view;
            InitSort(menu.Id.ToString(), view);
            InGroup = inGroup;
            if (inGroup)
            {
                _groupMenus.Add(view);
            }

            view.FadeIn();
            if (view.View != null)
            {
                view.View.FocusIn();
            }

            ControllerState = RenvetecControllerState.Idle;
        }

        /// <summary>
        /// Escape in a test-pattern or Trinnov folder: back to its parent folder, or out of the
        /// browser to the menu it was opened from.
        /// </summary>
        private void LeaveFolder()
        {
            var mire = LastMenuComponent.Menu.Code == MenuCode.MireVideo;
            if (mire ? _mireVideo.IsOnMainMenu() : _trinnov.IsOnMainMenu())
            {
                Destroy(mire ? _mireVideo.gameObject : _trinnov.gameObject);
            }
            else if (mire)
            {
                _mireVideo.SetPathToParent();
            }
            else
            {
                _trinnov.SetPathToParent();
            }

            GoToPreviousMenu();
        }

        private void StageComponentsOf(int index)
        {
            if (StageDirector == null)
            {
                return;
            }

            var menu = index >= 0 && index < _screens.Count ? _screens[index] as MenuComponent : null;
            StageDirector.SetCurrentActiveStages(menu == null ? null : menu.GetMenuStages());
        }

        #endregion

        #region Media

        /// <summary>
        /// Opens what the button stands for: the synopsis of a media, or the menu of a folder,
        /// category, show, season or group.
        /// </summary>
        public void ShowMedia(Button button)
        {
            if (button == null)
            {
                return;
            }

            var code = LastMenuComponent != null && LastMenuComponent.Menu != null ? LastMenuComponent.Menu.Code : (MenuCode?)null;
            if (button.Type == ButtonType.BonusVideo)
            {
                StartCoroutine(PlayInApplicationCoroutine(button));
            }
            else if (button.Type == ButtonType.Mire)
            {
                StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<MireVideoComponent>(MireVideoView, gameObject, result => _mireVideo = result));
            }
            else if (button.Type == ButtonType.TrinnovLogo)
            {
                StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<TrinnovComponent>(TrinnovView, gameObject, result => _trinnov = result));
            }
            else if (code == MenuCode.MireVideo && _mireVideo != null && button.Type != ButtonType.Ignored)
            {
                _mireVideo.StartCoroutine(button.Type == ButtonType.Folder ? _mireVideo.ShowFolder(button.Id) : _mireVideo.ShowVideo(button.Id));
            }
            else if (code == MenuCode.MireVideo)
            {
                FadeInLastMenu();
            }
            else if (code == MenuCode.Trinnov && _trinnov != null)
            {
                _trinnov.StartCoroutine(button.Type == ButtonType.Directory ? _trinnov.ShowFolder(button.Id) : _trinnov.ShowVideo(button.Id));
            }
            else if (IsMedia(button))
            {
                StartCoroutine(ShowMediaCoroutine(button, null));
            }
            else
            {
                var menuType = button.Type == ButtonType.Category ? MenuType.Category : MenuType.Menu;
                StartCoroutine(LoadMenuCoroutine(button.Id, menuType, button.Type == ButtonType.CustomGroup));
            }
        }

        /// <summary>
        /// Reads the media of the button from the server and shows its synopsis, coming in from
        /// the given direction ("FromLeft", "FromRight"; the default slide when null).
        /// </summary>
        public IEnumerator ShowMediaCoroutine(Button button, string animationDirection)
        {
            if (button == null)
            {
                yield break;
            }

            ControllerState = RenvetecControllerState.LoadingMedia;

            GetMediaResult mediaResult = null;
            yield return StartCoroutine(RenvetecClient.GetMedia(button.Id, result => mediaResult = result));

            if (mediaResult == null || mediaResult.Media == null)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", button.Text), NotificationType.Error);
                ControllerState = RenvetecControllerState.Idle;
                FadeInLastMenu();
                yield break;
            }

            SynopsisComponent synopsis = null;
            var parent = CanvasScaler != null ? CanvasScaler : Canvas;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SynopsisComponent>(SynopsisView, parent, result =>
            {
                synopsis = result;
                if (synopsis != null)
                {
                    // Set before the synopsis starts, which reads them.
                    synopsis.Button = button;
                    synopsis.Media = mediaResult.Media;
                    synopsis.AnimationDirection = animationDirection;
                }
            }));

            if (synopsis == null)
            {
                ControllerState = RenvetecControllerState.Idle;
                FadeInLastMenu();
                yield break;
            }

            _screens.Add(synopsis);
            CurrentSynopsis = synopsis;

            var view = synopsis.GetComponent<ViewComponent>();
            if (view != null)
            {
                view.FocusIn();
            }

            ControllerState = RenvetecControllerState.Idle;
        }

        /// <summary>
        /// Removes the synopsis; the last menu comes back when no other synopsis is shown.
        /// </summary>
        public void CloseSynopsis(SynopsisComponent synopsis)
        {
            if (synopsis == null)
            {
                return;
            }

            _screens.Remove(synopsis);

            var view = synopsis.GetComponent<ViewComponent>();
            if (view != null)
            {
                view.FocusOut();
            }

            Destroy(synopsis.gameObject);

            if (CurrentSynopsis == synopsis)
            {
                CurrentSynopsis = _screens.OfType<SynopsisComponent>().LastOrDefault(k => k != null && k != synopsis);
                if (CurrentSynopsis == null)
                {
                    FadeInLastMenu();
                }
            }
        }

        /// <summary>
        /// Opens the synopsis of the media and starts its playback once it is in place.
        /// </summary>
        public void PlaySelected(Button button)
        {
            StartCoroutine(PlaySelectedCoroutine(button));
        }

        /// <summary>
        /// Plays the media that follows this one in the last menu, if any.
        /// </summary>
        public void LaunchNextEpisode(Guid mediaId)
        {
            if (LastMenuComponent == null)
            {
                return;
            }

            var next = LastMenuComponent.GetMedias(mediaId, false)[2];
            if (next == Guid.Empty)
            {
                return;
            }

            var button = LastMenuComponent.GetButton(next);
            if (CurrentSynopsis != null)
            {
                CloseSynopsis(CurrentSynopsis);
            }

            FadeOutLastMenu();
            PlaySelected(button);
        }

        /// <summary>
        /// Stores the seen state on the server, then on the button and the synopsis showing it.
        /// </summary>
        public IEnumerator ChangeSeenStateCoroutine(Button button, SeenState seenState)
        {
            if (button == null)
            {
                yield break;
            }

            SetSeenStateResult seenResult = null;
            yield return StartCoroutine(RenvetecClient.SetSeenState(button.Id, seenState, result => seenResult = result));

            if (seenResult == null || seenResult.ErrorCode != ErrorCode.None)
            {
                yield break;
            }

            button.SeenState = seenState;

            var menu = LastMenuComponent as MenuComponent;
            if (menu != null)
            {
                menu.RefreshButton(button);
            }

            if (CurrentSynopsis != null && CurrentSynopsis.Media != null && CurrentSynopsis.Media.Id == button.Id)
            {
                CurrentSynopsis.Media.SeenState = seenState;
            }
        }

        private IEnumerator PlaySelectedCoroutine(Button button)
        {
            yield return StartCoroutine(ShowMediaCoroutine(button, null));

            var synopsis = CurrentSynopsis;
            if (synopsis == null || synopsis.Button != button)
            {
                yield break;
            }

            while (synopsis != null && !synopsis.IsFadeInCompleted)
            {
                yield return null;
            }

            if (synopsis != null)
            {
                synopsis.LaunchOverAction();
            }
        }

        private static bool IsMedia(Button button)
        {
            switch (button.Type)
            {
                case ButtonType.Movie:
                case ButtonType.TVShowEpisode:
                case ButtonType.Custom:
                case ButtonType.BonusVideo:
                case ButtonType.Video:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region Sprites

        public Sprite GetSpriteFromBuffer(string name, int width, int height)
        {
            Sprite sprite;
            if (name != null && _spriteBuffer.TryGetValue(SpriteKey(name, width, height), out sprite) && sprite != null)
            {
                return sprite;
            }

            return null;
        }

        public void AddSpriteToBuffer(string name, Sprite sprite, int width, int height)
        {
            if (name == null || sprite == null)
            {
                return;
            }

            _spriteBuffer[SpriteKey(name, width, height)] = sprite;
        }

        /// <summary>
        /// Starts again with an empty sprite buffer, for the theme just loaded.
        /// </summary>
        public void BakeCleverSpriteBuffer()
        {
            _spriteBuffer.Clear();
        }

        /// <summary>
        /// Downloads, in the background, the posters of the last menu that are not cached yet.
        /// </summary>
        public IEnumerator GetPictureNotInCacheYetCoroutine()
        {
            var menu = LastMenuComponent;
            var themeSettings = RenvetecBusiness.Instance.ThemeSettings;
            if (menu == null || menu.Menu == null || themeSettings == null || themeSettings.MenuSettings == null)
            {
                yield break;
            }

            var settings = themeSettings.MenuSettings.FirstOrDefault(k => k.MenuCode == menu.Menu.Code);
            if (settings == null)
            {
                yield break;
            }

            foreach (var button in menu.CurrentOrdering.ToList())
            {
                if (button == null || string.IsNullOrEmpty(button.Icon)
                    || RenvetecBusiness.Instance.IsPictureInCache(button.Icon, PictureTypeEnum.Poster, settings.TextureWidth, settings.TextureHeight))
                {
                    continue;
                }

                var icon = button.Icon;
                yield return StartCoroutine(RenvetecBusiness.Instance.GetSprite(icon, PictureTypeEnum.Poster, settings.TextureWidth, settings.TextureHeight,
                    sprite => AddSpriteToBuffer(icon, sprite, settings.TextureWidth, settings.TextureHeight)));
            }
        }

        private static string SpriteKey(string name, int width, int height)
        {
            return name + "|" + width + "x" + height;
        }

        #endregion

        #region Tasks, scans and settings

        /// <summary>
        /// Called every few seconds (by name): reads the server's task state since the last one
        /// read.
        /// </summary>
        public void GetApplicationState()
        {
            if (RenvetecBusiness.Instance.Configuration.IsOffline)
            {
                return;
            }

            var since = CurrentState == null ? DateTime.MinValue.Ticks : CurrentState.Date;
            StartCoroutine(RenvetecClient.GetState(since, result =>
            {
                if (result != null && result.ErrorCode == ErrorCode.None)
                {
                    ClientTasksController.LastState = result;
                }
            }));
        }

        /// <summary>
        /// Asks the server for a scan of the collection after the delay, in seconds.
        /// </summary>
        public void StartScanWithDelay(int delaySeconds, bool newFilesOnly, bool forceRescrap)
        {
            StartCoroutine(StartScanCoroutine(delaySeconds, newFilesOnly, forceRescrap));
        }

        /// <summary>
        /// Shows the settings under the parent (the contextual canvas when null) and ends when
        /// they are closed.
        /// </summary>
        public IEnumerator ShowSettingsCoroutine(GameObject parent)
        {
            ViewComponent settings = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<ViewComponent>(SettingsView, parent ?? CanvasContextual, result => settings = result));

            if (settings == null)
            {
                yield break;
            }

            settings.FocusIn();
            while (settings != null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Shows the list of the server's tasks under the parent (the contextual canvas when null).
        /// </summary>
        public void ShowTaskList(GameObject parent)
        {
            StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<ViewComponent>(TaskListView, parent ?? CanvasContextual, view =>
            {
                if (view != null)
                {
                    view.FocusIn();
                }
            }));
        }

        /// <summary>
        /// Tells, once, what is new in the menus.
        /// </summary>
        public IEnumerator ShowNewMenuInfo()
        {
            var configuration = RenvetecBusiness.Instance.Configuration;
            if (configuration.IsSequenceDone(NewMenuInfoSequence))
            {
                yield break;
            }

            SimpleFlexibleQuestionPopupComponent popup = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>(QuestionView, CanvasContextual, result => popup = result));

            if (popup == null)
            {
                yield break;
            }

            popup.Init(new[]
            {
                new SimpleFlexibleAnswerModel { AnswerValue = "Button.Ok", DefaultSelected = true, DestroyOnSelect = true }
            }, "Messages.NewMenuInfoTitle", "Messages.NewMenuInfo");

            yield return StartCoroutine(popup.WaitForClose());

            configuration.UpdateSequenceState(NewMenuInfoSequence, true);
            RenvetecBusiness.Instance.SaveConfiguration();
        }

        private IEnumerator StartScanCoroutine(int delaySeconds, bool newFilesOnly, bool forceRescrap)
        {
            yield return new WaitForSeconds(delaySeconds);

            StartScanResult scanResult = null;
            yield return StartCoroutine(RenvetecClient.StartScan(newFilesOnly, forceRescrap, result => scanResult = result));

            if (scanResult == null || scanResult.ErrorCode != ErrorCode.None)
            {
                UnityEngine.Debug.LogError("The scan could not be started.");
            }
        }

        #endregion

        #region Player

        /// <summary>
        /// Plays the media of a bonus video (its file or URL) in the application's own player, over
        /// the menu.
        /// </summary>
        private IEnumerator PlayInApplicationCoroutine(Button button)
        {
            GetMediaResult mediaResult = null;
            yield return StartCoroutine(RenvetecClient.GetMedia(button.Id, result => mediaResult = result));

            if (mediaResult == null || mediaResult.Media == null)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", button.Text), NotificationType.Error);
                yield break;
            }

            // Under the root canvas: the player hides the media center's children while it plays.
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<VideoControlComponent>(VideoPlayerView, RootController.Instance.Canvas.gameObject, player =>
            {
                if (player != null)
                {
                    player.InitVideoAndPlay(mediaResult.Media.Title, mediaResult.Media.Path);
                }
            }));
        }

        /// <summary>
        /// Keeps the player awake while a video plays here: a key press every 30 seconds.
        /// </summary>
        public IEnumerator SimulateActivityEvery30Sec()
        {
            while (true)
            {
                yield return StartCoroutine(RootController.Instance.SimulateUserActivityOnPlayer());
                yield return new WaitForSeconds(30f);
            }
        }

        /// <summary>
        /// Shows or hides everything of the media center, for a video shown full screen over it.
        /// </summary>
        public void SetActiveRenvetecControllerChildren(bool active)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(active);
            }
        }

        #endregion
    }
}
