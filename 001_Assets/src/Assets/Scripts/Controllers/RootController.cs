/*
 * Boots the player application and then acts as its central controller, with one instance shared
 * through a static Instance. Start runs as a coroutine: it checks the device, the first-start
 * language and remote help, the global alert and the service version, then loads the security
 * view, whose valid-licence callback builds the menu bar and the target application. Update does
 * nothing until Start sets _isReady. After that, each frame it adjusts arrow-key repeat speed,
 * drains queued coroutines, tracks inactivity, draws the loading bar, runs the screen-saver state
 * machine and applies background visibility requests. Other code reaches the same instance for
 * popups, mouse mode, loading progress and user activity.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Components.Service;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Controllers.ToolTips;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.DeviceHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Assets.Scripts.Helpers.UpdateHelpers;
using Assets.Scripts.UI;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Assets.Scripts.Components.Popups;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Models;
using Renvetec.Api.Common.Results;
using Debug = Assets.Scripts.Business.Debug;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Models.Popups;

namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Scene-level controller. Start assigns the static instance, so Instance is null until Start
    /// has begun. Most fields are written by Start or Update, so members that rely on them are only
    /// meaningful after startup.
    /// </summary>
    public class RootController : MonoBehaviour
    {
        /// <summary>
        /// Inactivity limit in seconds used instead of _sleeptrigger while the tradeshow screen
        /// saver is configured. It is compared with _inactivityTime, which accumulates
        /// Time.deltaTime.
        /// </summary>
        private const int TradeShowSleepTrigger = 60;
        public EventSystem EventSystem;
        [SerializeField] private KeyListenerComponent _keyListener;
        public Camera MainCamera;
        public GameObject SpriteBackgroundContainer;
        public Canvas Canvas;
        public Canvas CanvasGrid;
        public Components.StatusMessage.NoInternetWarnerComponent NoInternetWarnerComponent;
        public Image LoadingBar;
        public Text FpsText;
        public GameObject NotifierContainer;

        private bool _wasNotFullscreen;
        private bool _isReady = false;

        private UnityEvent _onSwitchFullScreenMode;
        private Resolution? _currentResolution = null;
        private ScreenSaverComponent _screenSaver;
        /// <summary>
        /// Canvas groups that were fully opaque when the screen saver appeared. They are set to
        /// alpha 0 while sleeping and back to 1 on waking.
        /// </summary>
        private List<CanvasGroup> _canvasToShowAfterSleep;
        /// <summary>
        /// Default inactivity limit in seconds. Start and OnApplicationPause replace it with the
        /// external screen-saver timer whenever that timer is not -1.
        /// </summary>
        private int _sleeptrigger = 600;

        private static RootController _instance;
        /// <summary>
        /// Created lazily by AddCoroutine and drained completely by StartCoroutinesInQueue on each
        /// ready frame.
        /// </summary>
        private Queue<IEnumerator> _coroutineQueue;
        /// <summary>
        /// Seconds without input. It is reset by keys, CountUserActivity and resuming from pause.
        /// </summary>
        private float _inactivityTime = 0;
        /// <summary>
        /// Volatile because CountUserActivity may set it from another thread, while CheckActivity
        /// reads and clears it on the main thread.
        /// </summary>
        private volatile bool _userActivity;

        /// <summary>
        /// Name of the loader that currently owns the loading bar. The empty string means nobody
        /// owns it, and _whomtot holds that owner's total.
        /// </summary>
        private string _whom = "";
        /// <summary>
        /// Time when an arrow key started being held or when the repeat rate last stepped up. It is
        /// null while no arrow is held.
        /// </summary>
        private float? _pressed = null;
        /// <summary>
        /// Input repeat rates applied in turn while an arrow key stays held. Each application
        /// switch resets it to a single entry.
        /// </summary>
        public int[] FastRates;
        private RenvetecApplication _targetApplication;
        /// <summary>
        /// Position in FastRates of the next rate to apply. It only advances while earlier entries
        /// remain.
        /// </summary>
        private int _fastRateIndex;
        private DateTime _lastCheckInternet;
        private GameObject _popupContextual;
        /// <summary>
        /// Fraction from 0 to 1 computed by SetLoadingBarValue and copied to the bar each frame by
        /// UpdateLoadingFillValue.
        /// </summary>
        private float _loadingFillValue;
        private TradeshowScreenSaverComponent _tradeshowPage;
        public ExternalScreenSaverManagerComponent ExternalScreenSaverManagerComponent;

        public KeyListenerComponent KeyListener
        {
            get { return _keyListener; }
        }

        /// <summary>
        /// Inactivity limit that CheckActivity compares against, chosen from configuration each
        /// time it is read.
        /// </summary>
        public int SleepTrigger
        {
            get
            {
                return RenvetecBusiness.Instance.Configuration.UseTradeshowScreenSaver ?
                    TradeShowSleepTrigger : _sleeptrigger;
            }
        }

        /// <summary>
        /// Created on first read, so subscribers never receive null. A setter may still replace it
        /// with null, and the next read then creates a new event.
        /// </summary>
        public UnityEvent OnSwitchFullScreenMode
        {
            get
            {
                if (_onSwitchFullScreenMode == null)
                {
                    _onSwitchFullScreenMode = new UnityEvent();
                }

                return _onSwitchFullScreenMode;
            }
            set { _onSwitchFullScreenMode = value; }
        }
        public AbstractContextualBarComponent MenuBar { get; set; }
        public AbstractApplicationController CurrentApplication { get; set; }
        public RipAudioCodecNasHelper RipAudioCodecHelper { get; private set; }
        public bool IsMouseEnabled { get; set; }
        public bool IsFastRate { get; set; }
        public StandaloneInputModule StandaloneInputModule { get; set; }
        /// <summary>
        /// Becomes true once the first internet check in CheckIfWeHaveInternet has completed. It
        /// never goes back to false.
        /// </summary>
        public bool FirstPing { get { return _firstPing; } }

        /// <summary>
        /// Read on every frame by CheckActivity. While true, the inactivity timer neither grows nor
        /// resets.
        /// </summary>
        public bool ForbidScreenSaver
        {
            get
            {
                return NavigationController.Instance.IsCurrentViewForbidsScreenSaver();
            }
        }

        public static RootController Instance { get { return _instance; } }

        private long _whomtot = 0;
        /// <summary>
        /// Releases ownership of the bar without changing the drawn fill. The next loader with a
        /// positive total can then claim it.
        /// </summary>
        public void ResetLoadingBar()
        {
            _whom = "";
            _whomtot = 0;
        }

        /// <summary>
        /// The loader reporting the largest total owns the bar, and reports from other loaders are
        /// ignored. For example, A reports 30 of 100 and takes the bar at 0.3. B then reports 50 of
        /// 200, and since 200 is at least 100, B takes over at 0.25. A later report of 80 of 100
        /// from A changes nothing, because 100 is below 200.
        /// </summary>
        public void SetLoadingBarValue(long curr, long total, string whom)
        {
            // Ownership is claimed only with a positive total, so a zero total never changes the
            // owner.
            if (_whom == "" || total >= _whomtot)
            {
                if (total > 0)
                {
                    _whom = whom;
                    _whomtot = total;
                }
            }

            if (whom == _whom)
            {
                _loadingFillValue = ((float)curr / total);
            }
        }

        /// <summary>
        /// Called each ready frame. When the fill reaches 1, the value and ownership are cleared
        /// before drawing, so a finished load shows an empty bar and frees the bar for the next
        /// loader.
        /// </summary>
        public void UpdateLoadingFillValue()
        {
            if (_whom == "")
                return;
            if (_loadingFillValue >= 1.0f)
            {
                _loadingFillValue = 0;
                _whom = "";
                _whomtot = 0;
            }
            LoadingBar.fillAmount = _loadingFillValue;
        }

        /// <summary>
        /// Coroutine startup sequence. The order matters: the instance and managers come first,
        /// then the application context is awaited, then first-start checks run, then the security
        /// view loads. Early exits leave _isReady false, which keeps Update idle.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            var pluginFirmwareBridge = new RenvetecPluginFirmwareBridge();

            // Screen DPI comes from a fixed value when the firmware bridge reports that player
            // type, and from Screen.dpi otherwise.
            if (pluginFirmwareBridge.IsPlayerDolbyVision())
            {
                ScreenHelper.ScreenDpi = 240.0f;
            }
            else
            {
                ScreenHelper.ScreenDpi = Screen.dpi;
            }

            ExplorerDebugMode = false;
            _isReady = false;

            // Assigned before anything else starts, because the coroutines and components created
            // below may read RootController.Instance.
            _instance = this;
            StartCoroutine(CheckIfWeHaveInternet());
            InstanciateManagers();

            StartLocalServer();

            ClearDownloadCache();

            // Invoked by CheckActivity when input ends a sleep. It starts a fresh update check on
            // the main canvas.
            OnEndSleepEvent = () =>
            {
                var updateHelper = UpdateHelperFactory.Create();
                StartCoroutine(updateHelper.CheckUpdateCoroutine(Canvas.gameObject, true));
            };

            RipAudioCodecHelper = new RipAudioCodecNasHelper();

            DirectOutputHelper.VerboseMode = false;
            // Listens for a fixed key sequence that turns DirectOutput verbose mode on. The early
            // return makes this one-way: once verbose mode is on, repeating the sequence neither
            // turns it off nor shows another notice.
            var verboseModeListener = gameObject.AddComponent<KceeHelper>();
            verboseModeListener.keycodes = new InputEnum[] { InputEnum.key_F6, InputEnum.key_1, InputEnum.key_0, InputEnum.key_8, InputEnum.key_0 };
            verboseModeListener.onKc = new UnityEvent();
            verboseModeListener.onKc.AddListener(() =>
            {
                if (DirectOutputHelper.VerboseMode)
                {
                    return;
                }

                DirectOutputHelper.VerboseMode = true;
                NotifierHelper.Show(string.Format("DirectOutput Verbose mode {0}",
                    DirectOutputHelper.VerboseMode
                        ? "activated"
                        : "deactivated"), NotificationType.Warning);

            });

            // A second key sequence calls the TV-system emergency fallback each time it is
            // entered.
            var tvSystemFallbackListener = gameObject.AddComponent<KceeHelper>();
            tvSystemFallbackListener.keycodes = new InputEnum[] { InputEnum.key_F6, InputEnum.key_1, InputEnum.key_2, InputEnum.key_3 };
            tvSystemFallbackListener.onKc = new UnityEvent();
            tvSystemFallbackListener.onKc.AddListener(() =>
            {
                DirectOutputHelper.SetTVSystemEmergencyFallback();
            });

            // Must run before the touch module or mouse mode is changed below, because it caches
            // the StandaloneInputModule and sets the starting mouse state.
            InitControls();
            // The ApplicationContext is searched for among the children of the root object. The
            // exception stops Start entirely when the context is absent.
            var appContext = transform.root.gameObject.GetComponentInChildren<ApplicationContext>();
            if (appContext == null)
            {
                throw new Exception("Please set an Application Context next to root controller");
            }
            // Waits until the context reports that it has started, and only then reads which
            // application to launch.
            yield return StartCoroutine(appContext.IsStarted());
            _targetApplication = appContext.Target;
            FastRates = new int[] { 10 };

            gameObject.AddComponent<RenvetecService>();

            gameObject.AddComponent<NavigationController>();
            gameObject.AddComponent<TooltipController>();
            _canvasToShowAfterSleep = new List<CanvasGroup>();

            ExternalScreenSaverManagerComponent = gameObject.GetComponent<ExternalScreenSaverManagerComponent>();

            var deviceHelper = DeviceHelperFactory.Create();
            deviceHelper.SetScreenAutoRotate();

            Debug.IsDebugBuild = UnityEngine.Debug.isDebugBuild;

            // An empty saved culture falls back to en-US for now. CheckFirstStart then asks the
            // user to pick a language.
            if (string.IsNullOrEmpty(RenvetecBusiness.Instance.Configuration.LastCultureUsed))
            {
                LanguageContext.Instance.Culture = CultureInfo.CreateSpecificCulture("en-US");
            }
            else
            {
                LanguageContext.Instance.Culture = CultureInfo.CreateSpecificCulture(RenvetecBusiness.Instance.Configuration.LastCultureUsed);
            }

            SetLoginBackgroundVisible(true);


            // On a device that fails TestDevice, touch input and the mouse are forced on and the
            // bad-device screen is shown. Startup stops here, so _isReady stays false and Update
            // never runs its logic.
            if (TestDevice())
            {
                EventSystem.gameObject.AddComponent<TouchInputModule>().forceModuleActive = true;
                SetMouseEnabled(true);
                InstanciateBadDeviceController();

                yield break;
            }

            SetLoginBackgroundVisible(true);
            yield return StartCoroutine(CheckFirstStart());

            // -1 means the external manager supplies no timer, so the default trigger is kept.
            var timeScreenSaver = ExternalScreenSaverManagerComponent.GetScreenSaverTimer();
            if (timeScreenSaver != -1)
            {
                _sleeptrigger = timeScreenSaver;
            }

            NotifierContainer.AddComponent<OverscanApplicatorComponent>();

            // Depends on the internet state written by CheckIfWeHaveInternet, which was started at
            // the beginning of Start and may not have finished its first check yet.
            if (RenvetecBusiness.Instance.IsInternetActive)
            {
                yield return CheckGlobalAlertMessage();
                yield return TestRenvetecService();
            }

            CheckSecurityComponent auth = null;
            // The security view receives the licence callback. If it fails to load, startup ends
            // with _isReady false.
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<CheckSecurityComponent>("ContextualViews/Auth/CheckSecurity", Canvas.gameObject, (result) => { auth = result; }));

            if (auth == null)
            {
                yield break;
            }
            // StartApplication runs only after the licence is accepted. That is what builds the
            // menu bar and the application controller.
            auth.OnValidLicence = StartApplication;

            // From here on, Update processes input, queued coroutines, sleep and pending
            // background requests, including requests made earlier in Start.
            _isReady = true;

            NoInternetWarnerComponent.Init();
        }


        /// <summary>
        /// Downloads a plain-text alert. Its first line must be the marker followed by an integer
        /// index, for example the marker then 7. The alert is shown only when that index is greater
        /// than the configuration's LastGlobalAlertIndex, so an index already seen is skipped.
        /// Download errors, empty text, a missing marker or a non-numeric index all end the
        /// coroutine silently.
        /// </summary>
        private IEnumerator CheckGlobalAlertMessage()
        {
            // Yields one frame before the blocking download starts.
            yield return null;
            byte[] result = null;
            var url = "http://alerts.example/GlobalAlert";
            string decodedValue = null;
            try
            {
                result = new WebRequestHelper().GetData(url, null, null, 30000, null, null);
                decodedValue = System.Text.Encoding.GetEncoding("UTF-8").GetString(result);
            }
            catch (Exception exception)
            {
                Debug.LogError("Failed to retrieve CloudStatus from " + url + ". Exception : " + exception.Message);
            }
            if (result == null || string.IsNullOrWhiteSpace(decodedValue))
            {
                yield break;
            }

            // Only the first line is parsed for the index. The whole text, header included, is
            // passed to Prepare.
            var lines = decodedValue.Split('\n');
            var header = lines.First();

            if (!header.StartsWith("#GlobalAlert"))
            {
                yield break;
            }
            var valueStr = header.Substring("#GlobalAlert".Length);
            int value;

            if (string.IsNullOrWhiteSpace(valueStr) || !int.TryParse(valueStr, out value) || value <= RenvetecBusiness.Instance.Configuration.LastGlobalAlertIndex)
            {
                yield break;
            }

            GlobalAlertComponent warninComp = null;

            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<GlobalAlertComponent>("ContextualViews/PopupWindows/GlobalAlertView", CanvasGrid.gameObject, (result2) => { warninComp = result2; }));
            if (warninComp == null)
            {
                yield break;
            }

            warninComp.Prepare(decodedValue, value);
            // Start resumes only after the alert view closes.
            yield return warninComp.WaitForClose();

        }

        public void ContactSupport()
        {
            StartCoroutine(ContactSupportCoroutine());
        }

        /// <summary>
        /// Shows a two-choice popup on the current application's canvas, so CurrentApplication must
        /// exist. Choosing send starts ContactSupportProcess, and return only closes the popup.
        /// </summary>
        private IEnumerator ContactSupportCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", Instance.CurrentApplication.Canvas, (result) => { confirmPop = result; }));
            if (confirmPop == null)
            {
                yield break;
            }

            var entries = new SimpleFlexibleAnswerModel[]
            {
                new SimpleFlexibleAnswerModel {
                    AnswerValue = "Button.SendMail",
                    DestroyOnSelect = true,
                    OnSelected = () =>
                    {
                        StartCoroutine(ContactSupportProcess());
                    }
                },
                new SimpleFlexibleAnswerModel {
                    DefaultSelected = true,
                    DestroyOnSelect = true,
                    AnswerValue = "Button.Return"
                }
            };

            confirmPop.Init(entries, "ContactSupport.Title", "ContactSupport.Disclaimer", confirmPop.DestroyThis);
        }

        public IEnumerator ContactSupportProcess()
        {
            // Starts non-null so that a missing callback still leads to the error code check. A
            // null result from the callback also counts as failure.
            var contactSupportResult = new ContactSupportResult();
            yield return StartCoroutine(RenvetecCloudClient.ContactSupport((result) =>
            {
                contactSupportResult = result;
            }));
            if (contactSupportResult == null || contactSupportResult.ErrorCode != ErrorCode.Success)
            {
                NotifierHelper.Show("ContactSupport.Failed", NotificationType.Error);
            }
            else
            {
                NotifierHelper.Show("ContactSupport.Success", NotificationType.Information);
            }
        }

        /// <summary>
        /// Only the resume case (pause false) is handled. It clears the playing flags, reloads the
        /// external screen-saver timer and restarts the inactivity count.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause == false)
            {
                var pluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
                pluginFirmwareBridge.SetIsPlaying(false);
                // Back from the native player: PlayNatif waits for this.
                Assets.Scripts.Business.Services.StartVideo.StartVideoService.UnityIsPaused = false;

                // A player that was Sleeping goes to Awaking, so the next ShowSleepingScreen
                // removes the saver. Any other state, including the intermediate ones, is forced
                // to Awake.
                _sleepState = _sleepState == SleepState.Sleeping ? SleepState.Awaking : SleepState.Awake;
                
                var time = -1;
                if (ExternalScreenSaverManagerComponent != null)
                {
                    time = ExternalScreenSaverManagerComponent.GetScreenSaverTimer();
                }

                if (time != -1)
                {
                    _sleeptrigger = time;
                }
                _inactivityTime = 0;
            }
        }

        /// <summary>
        /// MenuBar is set to null during the load and stays null if the view fails. Update opens
        /// the contextual popup only when MenuBar is non-null.
        /// </summary>
        private System.Collections.IEnumerator InstanciateMenuBar()
        {
            var parent = CanvasGrid.gameObject;

            var assetBundle = "ContextualViews/Crossbar/CrossBar";
            MenuBar = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<AbstractContextualBarComponent>(assetBundle, parent, (result) => { MenuBar = result; }));
        }

        /// <summary>
        /// IsMouseEnabled is set to true first so that SetMouseEnabled(false) sees a change and
        /// actually calls RefreshMouseState.
        /// </summary>
        private void InitControls()
        {
            IsMouseEnabled = true;

            EventSystem.gameObject.GetComponent<StandaloneInputModule>().forceModuleActive = true;
            StandaloneInputModule = EventSystem.gameObject.GetComponent<StandaloneInputModule>();

            SetMouseEnabled(false);
        }

        /// <summary>
        /// Raised by TriggerRefreshOverscan. The null check means nothing happens when there are no
        /// subscribers.
        /// </summary>
        public event Action OnRefreshOverscan;
        public void TriggerRefreshOverscan()
        {
            if (OnRefreshOverscan != null)
                OnRefreshOverscan();
        }

        #region Mono Functions

        private void InstanciateManagers()
        {
            gameObject.AddComponent<RenvetecPictureDownloadManager>();
        }

        /// <summary>
        /// Runs before Start, so language resources are loaded before the culture is chosen.
        /// </summary>
        private void Awake()
        {
            LanguageLoader.LoadRessource();
        }

        public void StartApplication()
        {
            StartCoroutine(StartApplicationCoroutine());
        }

        /// <summary>
        /// The menu bar and update check finish before the application controller is built. Targets
        /// other than the two listed create nothing.
        /// </summary>
        private System.Collections.IEnumerator StartApplicationCoroutine()
        {
            yield return StartCoroutine(InstanciateMenuBar());

            var updateHelper = UpdateHelperFactory.Create();
            yield return StartCoroutine(updateHelper.CheckUpdateCoroutine(Canvas.gameObject, true));

            switch (_targetApplication)
            {
                case RenvetecApplication.RenvetecMediaCenter:
                    InstanciateRenvetecMediaCenterController();
                    break;
                case RenvetecApplication.RenvetecExplorer:
                    InstanciateRenvetecExplorerController();
                    break;
                default:
                    //nothing
                    break;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (_isReady == false)
                return;

            // Runs first in the frame so the repeat rate is set before input is processed.
            UpdateStandAloneInputPerSecond();

            StartCoroutinesInQueue();
            CheckActivity();
            UpdateLoadingFillValue();
            ShowSleepingScreen();

            UpdateAnimatedBackgroundVisibility();

            // The menu key opens the menu bar on the current item, once the application runs.
            if (Input.GetButtonUp("Options") && MenuBar != null)
                ShowContextualPopup();
        }

        /// <summary>
        /// Time of the latest visibility request. It is null once
        /// UpdateAnimatedBackgroundVisibility has applied that request.
        /// </summary>
        private double? _lastAnimatedBackgroundRequest = null;
        private void UpdateAnimatedBackgroundVisibility()
        {
            if (_lastAnimatedBackgroundRequest == null)
                return;

            // Show requests apply on the next ready frame. Hide requests wait 0.5 seconds, so a
            // show arriving within that window replaces the pending hide. For example, a hide at
            // 10.0 followed by a show at 10.2 leaves the background alive.
            if (!_showAnimatedBackground && (Time.time - _lastAnimatedBackgroundRequest) < 0.5f)
                return;

            _lastAnimatedBackgroundRequest = null;

            if (_showAnimatedBackground)
            {
                StartCoroutine(ShowAnimatedBackground());
            }
            else
            {
                // Only a background in the Normal state is killed. One that is already being
                // killed is left alone.
                if (_animatedBackground != null && _animatedBackground.State == ScreenSaverState.Normal)
                {
                    _animatedBackground.Kill();
                }
            }
        }

        private bool _firstPing = false;
        private bool _showAnimatedBackground = false;
        private IScreenSaverComponent _animatedBackground;

        #region Inactivity
        /// <summary>
        /// Drives the sleep state machine from input. Activity clears the timer and turns Sleeping
        /// into Awaking. Past SleepTrigger while Awake, the state becomes FallingAsleep. Otherwise
        /// the frame time is added. With the default 600 seconds and no input, FallingAsleep is set
        /// on the first frame after the total passes 600, and ShowSleepingScreen reacts in the same
        /// frame.
        /// </summary>
        private void CheckActivity()
        {
            // While the current view forbids the screen saver, the timer is frozen rather than
            // reset, and a pending remote activity flag stays set until this check passes.
            if (ForbidScreenSaver)
                return;

            if (Input.anyKeyDown || _userActivity)
            {
                _userActivity = false;
                _inactivityTime = 0;
                if (_sleepState == SleepState.Sleeping)
                {
                    if (OnEndSleepEvent != null)
                        OnEndSleepEvent();

                    _sleepState = SleepState.Awaking;
                }
            }
            else if (_inactivityTime > SleepTrigger && _sleepState == SleepState.Awake)
            {
                _sleepState = SleepState.FallingAsleep;
            }
            else
            {
                // Also runs while asleep or changing state, since the transition branch only fires
                // from Awake.
                _inactivityTime += Time.deltaTime;
            }

        }

        /// <summary>
        /// Queued coroutines start on the next ready frame, not immediately.
        /// </summary>
        public void AddCoroutine(IEnumerator coroutine)
        {
            if (_coroutineQueue == null)
            {
                _coroutineQueue = new Queue<IEnumerator>();
            }

            _coroutineQueue.Enqueue(coroutine);
        }

        /// <summary>
        /// Starts every queued coroutine in the same frame. They then run concurrently rather than
        /// one after another.
        /// </summary>
        private void StartCoroutinesInQueue()
        {
            if (_coroutineQueue != null && _coroutineQueue.Count > 0)
            {
                while (_coroutineQueue.Count > 0)
                {
                    var coroutine = _coroutineQueue.Dequeue();

                    StartCoroutine(StartQueuedCoroutine(coroutine));
                }
            }
        }

        /// <summary>
        /// Wraps each queued coroutine in a coroutine owned by this controller, so
        /// StopAllCoroutines here also stops it.
        /// </summary>
        private IEnumerator StartQueuedCoroutine(IEnumerator coroutine)
        {
            yield return StartCoroutine(coroutine);
        }

        #endregion

        /// <summary>
        /// Runs for the lifetime of the controller. Each check completes before the 15-second wait,
        /// so checks never overlap.
        /// </summary>
        private IEnumerator CheckIfWeHaveInternet()
        {
            while (true)
            {
                yield return StartCoroutine(RenvetecBusiness.Instance.CheckForInternetConnection());
                _firstPing = true;
                yield return new WaitForSeconds(15f);
            }
        }
        /// <summary>
        /// The previous popup is destroyed first, so at most one context menu tracked by
        /// _popupContextual exists.
        /// </summary>
        public void ShowContextualPopup()
        {
            HideContextualPopup();
            StartCoroutine(ShowContextualPopupCoroutine());
        }

        private IEnumerator ShowContextualPopupCoroutine()
        {
            ContextMenuComponent popupContextual = null;

            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<ContextMenuComponent>("ContextualViews/TopBar/ContextMenu", Canvas.gameObject, (result) => { popupContextual = result; }));

            if (popupContextual == null)
            {
                Debug.LogError("L'instanciation du ContextMenu a échouée.");
                yield break;
            }

            // The popup's ButtonSource is chosen in priority order: the synopsis button, then the
            // showcase menu's selected model or the menu itself, then the selected actor button,
            // and finally the last menu component of the media center controller.
            _popupContextual = popupContextual.gameObject;
            if (NavigationController.Instance.IsCurrentViewSyno())
            {
                popupContextual.ButtonSource = NavigationController.Instance.CurrentActiveView.gameObject.GetComponent<Components.Synopsis.SynopsisComponent>().Button;
            }
            else if (NavigationController.Instance.IsCurrentViewShowcaseMenu())
            {
                var menuComp = NavigationController.Instance.CurrentActiveView.gameObject.GetComponent<ShowcaseMenuComponent>();
                var model = menuComp.GetCurrentSelectedModel();
                if (model != null)
                {
                    popupContextual.ButtonSource = model;
                }
                else
                {
                    popupContextual.ButtonSource = menuComp;
                }
            }
            else if (ActorButtonComponent.Selected != null)
            {
                popupContextual.ButtonSource = ActorButtonComponent.Selected.Button;
            }
            else
            {
                popupContextual.ButtonSource = RenvetecController.Instance.LastMenuComponent;
            }
        }

        public void HideContextualPopup()
        {
            ActorButtonComponent.LastFocused = null;

            if (_popupContextual != null)
            {
                Destroy(_popupContextual);
                _popupContextual = null;
            }
        }

        /// <summary>
        /// Only the listed model name is checked. An empty display name, or an exception from the
        /// bridge, is reported as missing firmware. A name whose normalised form does not start
        /// with the expected prefix is reported as old firmware. Case is ignored and underscores
        /// count as spaces, so a name written with capitals and underscores still matches.
        /// </summary>
        public void CheckFirmwareVersion()
        {
            try
            {
                var pluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
                if (pluginFirmwareBridge.GetModelName() == "Renvetec 4K HDR")
                {
                    var displayName = pluginFirmwareBridge.GetDisplayName();
                    if (string.IsNullOrEmpty(displayName))
                    {
                        BrowsingErrorMessage.PrepareErrorMessageIfNeeded(BrowsingError.FirmwareNotFound);
                        return;
                    }
                    if (!displayName.ToLowerInvariant().Replace('_', ' ').StartsWith("renvetec os"))
                    {
                        BrowsingErrorMessage.PrepareErrorMessageIfNeeded(BrowsingError.OldFirmware);
                    }
                }
            }
            catch (Exception exception)
            {
                BrowsingErrorMessage.PrepareErrorMessageIfNeeded(BrowsingError.FirmwareNotFound);
                Debug.LogError(exception);
            }
        }

        /// <summary>
        /// Does nothing when the state is unchanged, which is why InitControls primes
        /// IsMouseEnabled first.
        /// </summary>
        public void SetMouseEnabled(bool enable)
        {
            if (enable != IsMouseEnabled)
            {
                IsMouseEnabled = enable;
                RefreshMouseState();
            }
        }

        /// <summary>
        /// Applies IsMouseEnabled to the application's raycaster, the root canvas raycaster and the
        /// cursor. Turning the mouse on clears the current UI selection.
        /// </summary>
        public void RefreshMouseState()
        {
            if (CurrentApplication != null)
            {
                CurrentApplication.setCanvasRaycasterActive(IsMouseEnabled);
            }

            Canvas.GetComponent<GraphicRaycaster>().enabled = IsMouseEnabled;
            Cursor.visible = IsMouseEnabled;

            if (!IsMouseEnabled)
            {
                EventSystem.enabled = false;
                EventSystem.enabled = true;
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// Speeds up arrow-key navigation. After an arrow has been held for 0.5 seconds,
        /// FastRates[_fastRateIndex] becomes the repeat rate. If more entries remain, the index
        /// advances and the timer restarts, so each further 0.5 seconds steps up one rate, and the
        /// last rate then stays. With the usual single entry of 10, the rate stays 10 and only
        /// IsFastRate changes. Releasing every arrow restores 10 per second.
        /// </summary>
        private void UpdateStandAloneInputPerSecond()
        {
            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow))
            {
                if (_pressed == null)
                {
                    _pressed = Time.time;
                    _fastRateIndex = 0;
                }

                if (Time.time - _pressed.Value > 0.5f)
                {
                    if (StandaloneInputModule != null)
                    {
                        StandaloneInputModule.inputActionsPerSecond = FastRates[_fastRateIndex];
                    }
                    if (_fastRateIndex < FastRates.Length - 1)
                    {
                        _fastRateIndex++;
                        _pressed = Time.time;
                    }
                    IsFastRate = true;
                }
            }
            else
            {
                IsFastRate = false;
                _pressed = null;
                _fastRateIndex = 0;

                if (StandaloneInputModule != null)
                {
                    StandaloneInputModule.inputActionsPerSecond = 10;
                }
            }
        }

        #endregion

        #region Controllers
        /// <summary>
        /// Tears down the previous application before the new one is built: the menu bar, business
        /// state and button focus are reset and the old controller is destroyed. The new
        /// controller's exit quits the program.
        /// </summary>
        public void InstanciateRenvetecMediaCenterController()
        {
            if (MenuBar != null)
            {
                MenuBar.Reset();
            }

            RenvetecBusiness.Reset();

            ButtonComponent.LastFocused = null;
            ButtonComponent.Selected = null;

            FastRates = new int[] { 10 };

            if (CurrentApplication != null)
            {
                Destroy(CurrentApplication.gameObject);
            }
            CurrentApplication = GUIHelper.Instanciate(Prefabs.Instance.RenvetecMediaCenterController, gameObject).GetComponent<RenvetecController>();
            CurrentApplication.OnExit = Application.Quit;
            SetLoginBackgroundVisible(true);

            RefreshMouseState();
        }

        /// <summary>
        /// StopAllCoroutines stops every coroutine started on this controller. That includes the
        /// internet check loop, queued coroutines and whichever coroutine called this, such as
        /// TestRenvetecService. Only the updater coroutine runs afterwards.
        /// </summary>
        internal void InstanciateUpdateController(Renvetec.Api.Common.Results.VersionInfo version, UpdateHelper updateHelper)
        {
            StopAllCoroutines();
            StartCoroutine(InstanciateUpdateControllerCoroutine(version, updateHelper));
        }

        private IEnumerator InstanciateUpdateControllerCoroutine(VersionInfo version, UpdateHelper updateHelper)
        {
            Components.Update.UpdaterViewComponent updaterViewComponent = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<Components.Update.UpdaterViewComponent>("ContextualViews/PopupWindows/UpdaterView", CanvasGrid.gameObject, (result) => { updaterViewComponent = result; }));

            // If the updater view fails to load, the current application is left in place.
            if (updaterViewComponent == null)
            {
                yield break;
            }

            if (MenuBar != null)
            {
                MenuBar.Reset();
            }

            FastRates = new int[] { 10 };

            if (CurrentApplication != null)
            {
                Destroy(CurrentApplication.gameObject);
            }

            SetLoginBackgroundVisible(true);

            RefreshMouseState();

            updaterViewComponent.StartUpdateDownload(version, updateHelper);
        }

        /// <summary>
        /// Same teardown as the media center path, but builds the bad-device screen and does not
        /// reset business state or button focus.
        /// </summary>
        private void InstanciateBadDeviceController()
        {
            if (MenuBar != null)
            {
                MenuBar.Reset();
            }

            FastRates = new int[] { 10 };

            if (CurrentApplication != null)
            {
                Destroy(CurrentApplication.gameObject);
            }
            CurrentApplication = GUIHelper.Instanciate(Prefabs.Instance.BadDeviceController, gameObject).GetComponent<BadDeviceController>();
            CurrentApplication.OnExit = Application.Quit;
            SetLoginBackgroundVisible(true);

            RefreshMouseState();
        }
        /// <summary>
        /// For this target only the menu bar is reset, and no controller is created.
        /// </summary>
        public void InstanciateRenvetecExplorerController()
        {
            if (MenuBar != null)
            {
                MenuBar.Reset();
            }
        }

        /// <summary>
        /// Records a request that UpdateAnimatedBackgroundVisibility applies later. Only the most
        /// recent request before it is processed counts.
        /// </summary>
        public void SetLoginBackgroundVisible(bool value)
        {
            _showAnimatedBackground = value;
            _lastAnimatedBackgroundRequest = Time.time;
        }

        public void OnWarning(string message)
        {
            NotifierHelper.Show(message, NotificationType.Warning);
        }

        #endregion

        /// <summary>
        /// If a previous background is still being killed, it waits for the kill to finish. A new
        /// background is created only when none is in the Normal state, so repeated show requests
        /// never stack backgrounds.
        /// </summary>
        private IEnumerator ShowAnimatedBackground()
        {
            if (_animatedBackground != null && _animatedBackground.State == ScreenSaverState.Killing)
                yield return StartCoroutine(_animatedBackground.WaitKillOver());

            if (_animatedBackground == null || _animatedBackground.State != ScreenSaverState.Normal)
            {
                _animatedBackground = GUIHelper
                    .Instanciate(Prefabs.Instance.AnimatedBackground, SpriteBackgroundContainer)
                    .GetComponent<IScreenSaverComponent>();
            }
        }

        #region ScreenSaver
        /// <summary>
        /// Called each time input wakes the player from Sleeping. Start sets it to run an update
        /// check.
        /// </summary>
        public Action OnEndSleepEvent { get; set; }

        public bool PosterWallUsed { get; set; }

        /// <summary>
        /// The cycle is Awake, then FallingAsleep (set by CheckActivity), then NearlySleeping and
        /// Sleeping (set by the screen-saver code), then Awaking (set by input or resume), then
        /// NearlyAwake and back to Awake.
        /// </summary>
        private SleepState _sleepState = SleepState.Awake;

        /// <summary>
        /// Tradeshow variant of ShowSleepingScreen. The saver loads asynchronously, so
        /// NearlySleeping lasts for the whole load. Input during that time cannot wake the player,
        /// because only Sleeping turns into Awaking.
        /// </summary>
        private void ShowPromoSleepingScreen()
        {
            if (_sleepState == SleepState.Awaking && _tradeshowPage != null)
            {
                _sleepState = SleepState.NearlyAwake;

                // Hidden canvases are restored only after the saver is killed, and the state then
                // returns to Awake.
                _tradeshowPage.Kill();

                // ReSharper disable once PossibleNullReferenceException
                foreach (var canvasGroup in _canvasToShowAfterSleep)
                {
                    canvasGroup.alpha = 1;
                }

                _tradeshowPage = null;

                _sleepState = SleepState.Awake;
            }

            if (_sleepState == SleepState.FallingAsleep && _tradeshowPage == null)
            {
                _sleepState = SleepState.NearlySleeping;

                StartCoroutine(ShowPromoSleepingScreenCoroutine());
            }
        }

        private IEnumerator ShowPromoSleepingScreenCoroutine()
        {
            TradeshowScreenSaverComponent screenSaverComponent = null;

            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<TradeshowScreenSaverComponent>("ContextualViews/ScreenSavers/TradeshowScreenSaver", gameObject, (result) => { screenSaverComponent = result; }));

            // A failed load returns the state to Awake without hiding anything.
            if (screenSaverComponent == null)
            {
                _sleepState = SleepState.Awake;
                yield break;
            }

            _tradeshowPage = screenSaverComponent;
            // Only fully opaque canvas groups are hidden and recorded. Partly faded groups stay as
            // they are and are not changed on waking.
            _canvasToShowAfterSleep.Clear();

            if (CurrentApplication != null)
            {
                foreach (Canvas canvas in CurrentApplication.GetComponentsInChildren<Canvas>())
                {
                    var canvasGroup = canvas.GetComponent<CanvasGroup>();

                    // ReSharper disable once RedundantCheckBeforeAssignment
                    if (canvasGroup != null && canvasGroup.alpha >= 1)
                    {
                        _canvasToShowAfterSleep.Add(canvasGroup);
                        canvasGroup.alpha = 0;
                    }
                }
            }

            _sleepState = SleepState.Sleeping;
        }

        /// <summary>
        /// Called every ready frame. The non-tradeshow saver is created synchronously, so each
        /// transition completes within one call, and NearlySleeping and NearlyAwake never outlast
        /// this method.
        /// </summary>
        private void ShowSleepingScreen()
        {
            if (RenvetecBusiness.Instance.Configuration.UseTradeshowScreenSaver)
            {
                ShowPromoSleepingScreen();
                return;
            }

            if (_sleepState == SleepState.Awaking && _screenSaver != null)
            {
                _sleepState = SleepState.NearlyAwake;

                _screenSaver.Kill();
                _screenSaver = null;

                // ReSharper disable once PossibleNullReferenceException
                foreach (var canvasGroup in _canvasToShowAfterSleep)
                {
                    canvasGroup.alpha = 1;
                }

                _sleepState = SleepState.Awake;
            }

            if (_sleepState == SleepState.FallingAsleep && _screenSaver == null)
            {
                _sleepState = SleepState.NearlySleeping;

                _screenSaver = GUIHelper.Instanciate(Prefabs.Instance.ScreenSaver, gameObject).GetComponent<ScreenSaverComponent>();
                _canvasToShowAfterSleep.Clear();

                if (CurrentApplication != null)
                {
                    foreach (Canvas canvas in CurrentApplication.GetComponentsInChildren<Canvas>())
                    {
                        var canvasGroup = canvas.GetComponent<CanvasGroup>();

                        // ReSharper disable once RedundantCheckBeforeAssignment
                        if (canvasGroup != null && canvasGroup.alpha >= 1)
                        {
                            _canvasToShowAfterSleep.Add(canvasGroup);
                            canvasGroup.alpha = 0;
                        }
                    }
                }

                _sleepState = SleepState.Sleeping;
            }
        }

        public bool IsSleeping { get { return _sleepState == SleepState.Sleeping; } }

        #endregion

        #region first Start

        /// <summary>
        /// Returns true for a device that should get the bad-device screen. Debug builds and the
        /// editor always pass, and otherwise the firmware bridge must recognise the player.
        /// </summary>
        private Boolean TestDevice()
        {
            if (Debug.IsDebugBuild)
            {
                return false;
            }

            if (ApplicationHelper.IsRunningInEditor)
            {
                return false;
            }

            var pluginFirmwareBridge = new RenvetecPluginFirmwareBridge();

            if (!pluginFirmwareBridge.IsRenvetecPlayer())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check the app first start and display help menu.
        /// </summary>
        private IEnumerator CheckFirstStart()
        {
            // Runs before the remote help, so the wizard appears in the chosen language.
            if (string.IsNullOrEmpty(RenvetecBusiness.Instance.Configuration.LastCultureUsed))
            {
                yield return StartCoroutine(ShowLanguageSelect(false, null));
            }

            // The sequence is marked done even when the wizard is skipped because known users
            // exist, so it is never offered on later starts.
            if (!RenvetecBusiness.Instance.Configuration.IsSequenceDone(TooltipSequences.RemoteHelpers.ToString()))
            {
                if (RenvetecBusiness.Instance.Configuration.KnowedUsers == null ||
                    !RenvetecBusiness.Instance.Configuration.KnowedUsers.Any())
                {
                    yield return StartCoroutine(ShowRemoteHelper());
                }

                RenvetecBusiness.Instance.Configuration.UpdateSequenceState(TooltipSequences.RemoteHelpers.ToString(), true);
            }

            var configuration = RenvetecBusiness.Instance.Configuration;
            if (configuration != null && !string.IsNullOrEmpty(configuration.LastCultureUsed))
            {
                LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture(configuration.LastCultureUsed));
            }

            yield break;
        }

        /// <summary>
        /// Show the first start language selection.
        /// </summary>
        /// <param name="canCancel">Boolean for cancel action.</param>
        public IEnumerator ShowLanguageSelect(Boolean canCancel, GameObject display = null)
        {
            var confirm = false;
            var popup = new Popup();
            var languageDictionary = new Dictionary<string, object>();
            foreach (var languageInfo in LanguageDictionary.GetLanguages())
            {
                languageDictionary.Add(languageInfo.Name, languageInfo.NativeName);
            }
            popup.Fill(languageDictionary, "Language");
            popup.SetSelectedKey(RenvetecBusiness.Instance.Configuration.LastCultureUsed, true);
            popup.OnCancel = null;

            while (!confirm)
            {
                popup.Show(display ?? Canvas.gameObject, canCancel);
                yield return StartCoroutine(popup.WaitForClose());
                yield return StartCoroutine(LanguageConfirmCoroutine(popup.SelectedKey, () => { confirm = true; }));
            }
        }

        private IEnumerator LanguageConfirmCoroutine(string newKey, Action onCompleted)
        {
            // The culture is applied at once, so the confirmation appears in the new language. It
            // is saved only when the user answers yes.
            RenvetecBusiness.Instance.Configuration.LastCultureUsed = newKey;
            LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture(RenvetecBusiness.Instance.Configuration.LastCultureUsed));

            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", Canvas.gameObject, (result) => { confirmPop = result; }));


            // If the confirmation view fails, onCompleted is never called and ShowLanguageSelect
            // shows the list again.
            if (confirmPop == null)
            {
                yield break;
            }

            const string title = "Confirm";
            const string disclaimer = "Are you sure to choose this language ?";
            const string yes = "Yes";
            const string no = "No";

            var title2 = "Confirm";
            var disclaimer2 = "Are you sure to choose this language ?";
            var yes2 = "Yes";
            var no2 = "No";

            // For any language other than en-US, each label combines the English text with its
            // translation in the chosen culture, so both languages can be read.
            if (newKey != "en-US")
            {
                title2 = $"{title} - {LocalizationComponent.TranslateText(CultureInfo.CreateSpecificCulture(newKey), "LanguageSelect.ConfirmTitle")}";
                disclaimer2 = $"{disclaimer}\n{LocalizationComponent.TranslateText(CultureInfo.CreateSpecificCulture(newKey), "LanguageSelect.ConfirmDisclaimer")}";
                yes2 = $"{yes} - {LocalizationComponent.TranslateText(CultureInfo.CreateSpecificCulture(newKey), "Button.Yes")}";
                no2 = $"{no} - {LocalizationComponent.TranslateText(CultureInfo.CreateSpecificCulture(newKey), "Button.No")}";
            }

            var entries = new SimpleFlexibleAnswerModel[]
            {
                new SimpleFlexibleAnswerModel
                {
                    AnswerValue = yes2,
                    DefaultSelected = false,
                    OnSelected = () =>
                    {
                        RenvetecBusiness.Instance.Configuration.LastCultureUsed = newKey;
                        RenvetecBusiness.Instance.SaveConfiguration();
                        LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture(RenvetecBusiness.Instance.Configuration.LastCultureUsed));

                        if (onCompleted != null)
                        {
                            onCompleted();
                        }
                    }
                },
                new SimpleFlexibleAnswerModel
                {
                    AnswerValue = no2,
                    DefaultSelected = true
                }
            };

            confirmPop.Init(entries, title2, disclaimer2, null);

            yield return StartCoroutine(confirmPop.WaitForClose());
        }

        /// <summary>
        /// Show the remote helpers.
        /// </summary>
        public IEnumerator ShowRemoteHelper()
        {
            var bridge = new RenvetecPluginFirmwareBridge();
            var identifier = bridge.GetRemoteModel();

            WizardEnum tuto1;
            if (!Enum.TryParse(identifier + "1", out tuto1))
            {
                yield break;
            }

            WizardEnum tuto2;
            if (!Enum.TryParse(identifier + "2", out tuto2))
            {
                yield break;
            }

            WizardComponent wizard = null;

            yield return
                StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<WizardComponent>(
                    "ContextualViews/Helpers/Wizard",
                    Canvas.gameObject,
                    (result) =>
                {
                    wizard = result;
                }));

            if (wizard == null)
            {
                yield break;
            }

            yield return StartCoroutine(wizard.Show(new[] { tuto1, tuto2 }));
        }
        #endregion

        /// <summary>
        /// The remote-control API on port 8990 (Scripts/API), answered by a component of this object.
        /// </summary>
        private void StartLocalServer()
        {
            gameObject.AddComponent<Assets.Scripts.API.LocalApiServer>();
        }


        /// <summary>
        /// Offers a service update except in ReadOnly mode. A service that is not installed counts
        /// as version 0.0.0. Administrators look at the development channel and everyone else at
        /// stable. The popup appears only when CompareVersion of the latest and current versions
        /// returns 1. Any missing version data ends the check silently.
        /// </summary>
        public IEnumerator TestRenvetecService()
        {
            if (RenvetecBusiness.Instance.CurrentBehaviour == RenvetecBehaviourModeEnum.ReadOnly)
            {
                yield break;
            }

            string currentVersion = "0.0.0";
            var pluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
            if (pluginFirmwareBridge.IsPackageInstalled(AppPackages.Service))
            {
                currentVersion = pluginFirmwareBridge.GetPackageVersion(AppPackages.Service);
                Debug.Log("Version:" + currentVersion);
            }
            var updateHelper = new RenvetecServiceUpdateHelper();
            VersionChannel channel = VersionChannel.Stable;

            if (RenvetecBusiness.Instance.CurrentBehaviour == RenvetecBehaviourModeEnum.Administrator)
            {
                channel = VersionChannel.Developement;
            }
            var attribution = new ClientCloudServerAttributionHelper();
            // Server attribution is computed before the version list is requested.
            yield return Instance.StartCoroutine(attribution.ComputeCloudServerAttribution());

            AvailableVersionResult availableVersionResult = null;
            yield return StartCoroutine(updateHelper.GetAllVersions((k) => { availableVersionResult = k; }));
            if (availableVersionResult == null)
            {
                yield break;
            }
            var version = updateHelper.GetLastVersion(channel, availableVersionResult);

            if (version == null)
            {
                yield break;
            }

            if (updateHelper.CompareVersion(version.Version, currentVersion) != 1)
            {
                yield break;

            }



            Components.Popups.SimpleConfirmPopup confirmPop = null;


            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<Components.Popups.SimpleConfirmPopup>("ContextualViews/PopupWindows/SimpleConfirmBox", Canvas.gameObject, (result) => { confirmPop = result; }));

            if (confirmPop == null)
            {
                yield break;
            }

            var comp = confirmPop.GetComponent<ViewComponent>();
            // Sets the confirmation view's ForbidScreenSaver flag for as long as the prompt is
            // shown.
            comp.ForbidScreenSaver = true;

            confirmPop.Title.text = "Renvetec Service";
            confirmPop.Disclaimer.text = LocalizationComponent.TranslateText("Messages.DownloadRenvetecService");
            confirmPop.OnYes = () =>
            {
                // Answering yes goes through InstanciateUpdateController, which stops all
                // coroutines on this controller, this one included.
                InstanciateUpdateController(version, updateHelper);
            };
            confirmPop.Refresh();
            yield return StartCoroutine(confirmPop.WaitForClose());
        }

        /// <summary>
        /// A key pressed on this player through the remote-control API: counted at the next frame
        /// as a key of the remote would be. May be called from any thread.
        /// </summary>
        public void CountUserActivity()
        {
            // CheckActivity consumes and clears this flag on the next frame where the screen saver
            // is not forbidden.
            _userActivity = true;
        }

        /// <summary>
        /// Simulate User Activity, Reset the screensaver timer
        /// </summary>
        /// <returns></returns>
        public IEnumerator SimulateUserActivityOnPlayer()
        {
            // Without a configured target, the key press is sent to this player over the loopback
            // address.
            if (string.IsNullOrEmpty(RenvetecRemoteControlClient.Target))
            {
                RenvetecRemoteControlClient.Target = "127.0.0.1";
            }

            yield return StartCoroutine(RenvetecRemoteControlClient.Press("KEYCODE_UNKNOWN", 3, null));
        }

        /// <summary>
        /// Toggles full screen. Entering it uses the current resolution and refresh rate reported
        /// by Screen.
        /// </summary>
        public void SwitchFullScreenMode()
        {
            if (!Screen.fullScreen)
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true, Screen.currentResolution.refreshRate);
            }
            else
            {
                Screen.fullScreen = false;
            }
        }

        private void ClearDownloadCache()
        {
            StartCoroutine(RenvetecBusiness.Instance.ClearDownloadCacheCoroutine());
        }

        public void SetRunInBackgroundActive(bool enable)
        {
        }

        private bool _isUnloadingResources = false;

        /// <summary>
        /// The flag prevents a second unload from starting while one is still running.
        /// </summary>
        public void UnloadUnusedAssets()
        {
            if (!_isUnloadingResources)
            {
                StartCoroutine(UnloadUnusedAssetsCoroutine());
            }
        }

        private IEnumerator UnloadUnusedAssetsCoroutine()
        {
            _isUnloadingResources = true;

            yield return Resources.UnloadUnusedAssets();

            _isUnloadingResources = false;
        }

        /// <summary>
        /// Start sets this to false.
        /// </summary>
        public bool ExplorerDebugMode;
    }
}
