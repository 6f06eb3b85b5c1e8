/*
 * Drives one media synopsis screen: Start places the main panel for the media type, adds two
 * sliding tweens, awaits Init to fill the text fields from Media, then fades the panel in. Init
 * ends by loading the poster from cache and starting independent coroutines for the background,
 * subtitles, technical information and logos. Those coroutines coordinate through the shared flags
 * IsFadeInCompleted, IsSwitchingSynopsis and the IsShow…Completed set: the network poster load
 * waits for the fade-in, and logos wait for both poster and fade-in. Left and right navigation
 * slides this panel out, asks the controller to show the neighbouring media, then closes this
 * instance. The animated background is fetched from the server only when its cached check is
 * stale, stored as an mp4, and handed to the background swapper. Technical information may be
 * scanned locally, sent to the server, merged into Media and pushed to the button, after which the
 * panels and logos are rebuilt.
 */
namespace Assets.Scripts.Components.Synopsis
{
    using Assets.Scripts.Business;
    using Assets.Scripts.Business.CrossBarEnums;
    using Assets.Scripts.Business.Pictures;
    using Assets.Scripts.Components.Background;
    using Assets.Scripts.Components.Menu;
    using Assets.Scripts.Components.NavigationHelpers;
    using Assets.Scripts.Components.UI;
    using Assets.Scripts.Controllers;
    using Assets.Scripts.Controllers.Applications;
    using Assets.Scripts.Controllers.ToolTips;
    using Assets.Scripts.Helpers;
    using Assets.Scripts.Helpers.AnalyseHelpers;
    using Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers;
    using Assets.Scripts.Helpers.PathHelpers;
    using Assets.Scripts.Helpers.ScreenHelpers;
    using Assets.Scripts.Helpers.TechnicalInformation;
    using Assets.Scripts.Models;
    using Assets.Scripts.Models.MenuBar;
    using Assets.Scripts.Theme;
    using JsonFx.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using UnityEngine;
    using Debug = UnityEngine.Debug;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Renvetec.Api.Common.Results;
    using Media = Renvetec.Api.Common.Media;
    using Object = UnityEngine.Object;
    using FileInfo = System.IO.FileInfo;

    public class SynopsisComponent : AbstractMenuComponent
    {
        /// <summary>
        /// Shared budget of names for directors and actors together; Init decrements it for every
        /// name kept in either list and does not reset it between the two lists.
        /// </summary>
        private const int NbInstanciablePerson = 6;

        /// <summary>
        ///     Poster image component
        /// </summary>
        public Image PosterImage;

        /// <summary>
        ///     Poster button
        /// </summary>
        public Button PosterButton;

        /// <summary>
        ///     Synopsis text component
        /// </summary>
        public Text Synopsis;

        /// <summary>
        ///     Title container component
        /// </summary>
        public RectTransform TitleContainer;

        /// <summary>
        ///     Title text component
        /// </summary>
        public Text Title;

        /// <summary>
        ///     Actors container component
        /// </summary>
        public GameObject ActorsContainer;

        /// <summary>
        ///     Directors container component
        /// </summary>
        public GameObject DirectorsContainer;

        /// <summary>
        ///     Duration container component
        /// </summary>
        public Text Duration;

        /// <summary>
        ///     Release date component
        /// </summary>
        public Text Aired;

        /// <summary>
        ///     Technical informations container component
        /// </summary>
        public GameObject LogoContainer;

        /// <summary>
        ///     Rater container component
        /// </summary>
        public Rater Rater;

        /// <summary>
        ///     Seen sate panel component
        /// </summary>
        public SeenStateComponent SeenStatePanel;

        /// <summary>
        ///     Language panel component
        /// </summary>
        public GameObject LanguagePanel;

        /// <summary>
        ///     Subtitles panel component
        /// </summary>
        public GameObject SubtitlesPanel;

        /// <summary>
        ///     Main panel component
        /// </summary>
        public GameObject MainPanel;

        /// <summary>
        ///     Season number component
        /// </summary>
        public Text Season;

        /// <summary>
        ///     Episode number component
        /// </summary>
        public Text Episode;

        /// <summary>
        ///     Episode container component
        /// </summary>
        public RectTransform EpisodeContainer;

        /// <summary>
        ///     Prefab used to display unique text
        /// </summary>
        public GameObject TextPrefab;

        /// <summary>
        ///     Prefab used to display local and server logo
        /// </summary>
        public GameObject LogoPrefab;

        /// <summary>
        ///     Synopsis canvas
        /// </summary>
        public Canvas Canvas;

        /// <summary>
        ///     Directors
        /// </summary>
        private GameObject _directors;

        /// <summary>
        ///     Actors.
        /// </summary>
        private GameObject _actors;

        /// <summary>
        /// Set to true by ShowPlayOverlay once the play overlay exists; while it is true,
        /// LaunchOverAction does nothing, so only one overlay can be opened from this synopsis.
        /// </summary>
        public bool IsOverlayPlayerOn;

        /// <summary>
        ///     Poster sprite
        /// </summary>
        private Sprite _posterSprite;

        /// <summary>
        ///     Flag ensuring that only one logo display is done at a time
        /// </summary>
        private readonly AutoResetEvent _isShowingLogo = new AutoResetEvent(true);

        public int MediaIdIndex;

        /// <summary>
        /// Button object which opens this Synopsis
        /// </summary>
        public Renvetec.Api.Common.Button Button;

        /// <summary>
        ///     Initialise coroutine
        /// </summary>
        private Coroutine _initCoroutine;

        /// <summary>
        ///     Scroll controller
        /// </summary>
        private RepeatScrollComponent _repeatScrollComponent;

        /// <summary>
        /// Fetched on the first Init only; its null check also keeps the navigation and play
        /// listeners from being added again when Refresh runs Init a second time.
        /// </summary>
        private ViewComponent _viewComponent;

        /// <summary>
        /// Media properties
        /// </summary>
        public Media Media { get; set; }

        /// <summary>
        /// Holds the game object of the play overlay created by ShowPlayOverlay.
        /// </summary>
        public GameObject OverSyno
        {
            get;
            set;
        }

        /// <summary>
        /// Not cached: each read asks the controller for the index of this game object.
        /// </summary>
        public int MenuIndex
        {
            get
            {
                return RenvetecController.Instance.GetMenuIndex(gameObject);
            }
        }

        /// <summary>
        /// Set by OnFadeInCompleted, which is registered on both sliding tweens and also called
        /// directly by Refresh, and forced to true on Init's error path; navigation, play, the
        /// network poster load and logos all wait on it.
        /// </summary>
        public bool IsFadeInCompleted
        {
            get; private set;
        }

        /// <summary>
        /// Set by AnimateOut and never cleared in this class, so once a switch starts this instance
        /// stops loading images and ignores navigation and play until the controller closes it.
        /// </summary>
        public bool IsSwitchingSynopsis
        {
            get; private set;
        }

        /// <summary>
        /// Set in LoadPoster's finally block, so any exit from the load marks it done; ResetFlags
        /// clears it only when the poster reference changes.
        /// </summary>
        public bool IsShowPosterCompleted
        {
            get; private set;
        }

        /// <summary>
        /// Set in LoadBackground's finally block; RefreshBackground clears it before each load so
        /// the background is fetched again.
        /// </summary>
        public bool IsShowBackgroundCompleted
        {
            get; private set;
        }

        /// <summary>
        /// Set in LoadLogoCoroutine's finally block; cleared by ResetFlags and after technical info
        /// is updated so logos get rebuilt.
        /// </summary>
        public bool IsShowLogoCompleted
        {
            get; private set;
        }

        /// <summary>
        /// Slide tween added by AddAnimationTweens that enters from one reference width to the
        /// left; AnimateOut reuses it in reverse to leave the screen.
        /// </summary>
        private TweenRectTransform _fromLeft;

        private TweenRectTransform _fromRight;

        /// <summary>
        /// Chosen by Init from the media type and used for poster and background sizes; it stays
        /// null for media types other than movie, custom and TV show.
        /// </summary>
        private SynopsisSettings _synoSettings;

        /// <summary>
        /// Kept so OnDestroy can force the help wizard to end if it is still showing.
        /// </summary>
        private WizardComponent wizard;

        /// <summary>
        /// When set, Start runs the tween with this name instead of "SynoPanel"; navigation passes
        /// "FromLeft" or "FromRight", the names AddAnimationTweens gives its two tweens.
        /// </summary>
        public string AnimationDirection
        {
            get;
            set;
        }

        /// <summary>
        /// True while SetTechnicalInfoCoroutine is running; with direct player output available,
        /// LaunchOverAction defers the play overlay until it is false again.
        /// </summary>
        public bool IsMediaInfoInProgress
        {
            get;
            set;
        }

        /// <summary>
        ///     Init synopsis
        /// </summary>
        /// <param name="media"></param>
        /// <returns></returns>
        private IEnumerator Init(Media media)
        {
            // Media is assigned first because every later step and every coroutine started below
            // reads the property, not the parameter.
            Media = media;

            if (_viewComponent == null)
            {
                _viewComponent = GetComponent<ViewComponent>();
                // Left and right move to the neighbouring media; play, like a poster click, opens
                // the play overlay.
                _viewComponent.OnLeft.AddListener(ShowPreviousSynopsis);
                _viewComponent.OnRight.AddListener(ShowNextSynopsis);
                _viewComponent.OnPlay.AddListener(LaunchOverAction);
                PosterButton.onClick.AddListener(LaunchOverAction);
            }

            //MenuBar
            var menubarHolder = GetComponent<MenuBarContextHolder>();
            // The menu bar context holder is added on first use and its source and context are
            // refreshed on every Init so they follow the current button and media type.
            if (menubarHolder == null)
            {
                menubarHolder = gameObject.AddComponent<MenuBarContextHolder>();
            }
            menubarHolder.Source = this.Button;
            // Media types other than the three handled here leave the previous context type in
            // place.
            switch (Media.Type)
            {
                case Renvetec.Api.Common.MediaType.Movie:
                    menubarHolder.ContextType = MenuBarContextsEnum.MovieSynopsis;
                    break;

                case Renvetec.Api.Common.MediaType.TvShow:
                    menubarHolder.ContextType = MenuBarContextsEnum.TVShowEpisodeSynopsis;
                    break;

                case Renvetec.Api.Common.MediaType.Custom:
                    menubarHolder.ContextType = MenuBarContextsEnum.CustomSynopsis;
                    break;
            }

            // Cleared first so a Refresh to another media type does not keep the previous type's
            // image sizes.
            _synoSettings = null;

            // Movies and custom media share the movie synopsis settings; TV show episodes use
            // their own.
            if (Media.Type == Renvetec.Api.Common.MediaType.Movie || Media.Type == Renvetec.Api.Common.MediaType.Custom)
            {
                _synoSettings = RenvetecBusiness.Instance.ThemeSettings.MovieSynopsisSettings;
            }
            else if (media.Type == Renvetec.Api.Common.MediaType.TvShow)
            {
                _synoSettings = RenvetecBusiness.Instance.ThemeSettings.TVEpisodeSynopsisSettings;
            }

            // Load media data
            try
            {
                int maxPersons = NbInstanciablePerson;

                List<string> persons = new List<string>();

                // Old name objects are removed before adding one, otherwise each Refresh would
                // stack another text block in the container.
                DirectorsContainer.ClearChilds();

                if (Media.Directors != null)
                {
                    // A single text object holds all names, joined with new lines.
                    _directors = GUIHelper.Instanciate(TextPrefab, DirectorsContainer);

                    foreach (string d in Media.Directors)
                    {
                        var director = d;

                        // Null or empty names are skipped and consume no budget; for example,
                        // directors "", "A", "B", "C" give "A" and "B" on two lines and leave the
                        // budget at 4.
                        if (!string.IsNullOrEmpty(director))
                        {
                            persons.Add(director);

                            maxPersons--;

                            // At most two directors are kept; the budget test also stops the loop
                            // if it reaches zero first.
                            if (persons.Count == 2 ||
                                maxPersons == 0)
                            {
                                break;
                            }
                        }
                    }

                    // Tighter line spacing applies to every assets package except the one named in
                    // the comparison, which keeps the prefab's spacing.
                    if (RenvetecBusiness.Instance.ThemeSettings.AssetsPackageName != "Aurora")
                    {
                        _directors.GetComponent<Text>().lineSpacing = 0.89f;
                    }

                    _directors.GetComponent<Text>().text = string.Join(Environment.NewLine, persons.ToArray());
                }

                ActorsContainer.ClearChilds();

                // The list is reused for actors, but the budget continues from what the directors
                // left.
                persons.Clear();

                if (Media.Actors != null)
                {
                    _actors = GUIHelper.Instanciate(TextPrefab, ActorsContainer);

                    foreach (string a in Media.Actors)
                    {
                        string actor = a;

                        if (!string.IsNullOrEmpty(actor))
                        {
                            persons.Add(actor);

                            maxPersons--;

                            // At most four actors: after two directors the budget is 4, so the
                            // count limit and the budget reach their end together at six names in
                            // total.
                            if (persons.Count == 4 ||
                                maxPersons == 0)
                            {
                                break;
                            }
                        }
                    }

                    if (RenvetecBusiness.Instance.ThemeSettings.AssetsPackageName != "Aurora")
                    {
                        _actors.GetComponent<Text>().lineSpacing = 0.89f;
                    }

                    _actors.GetComponent<Text>().text = string.Join(Environment.NewLine, persons.ToArray());
                }

                // Movies and custom media show their own title, upper-cased with invariant rules
                // except for the assets package named in the check.
                if (Media.Type == Renvetec.Api.Common.MediaType.Movie || Media.Type == Renvetec.Api.Common.MediaType.Custom)
                {
                    if (RenvetecBusiness.Instance.ThemeSettings.AssetsPackageName != "Aurora")
                    {
                        Title.text = Media.Title.ToUpperInvariant();
                    }
                    else
                    {
                        Title.text = Media.Title;
                    }
                }
                else if (Media.Type == Renvetec.Api.Common.MediaType.TvShow)
                {
                    // Episodes show the show's name as the title, with the same upper-casing rule.
                    if (RenvetecBusiness.Instance.ThemeSettings.AssetsPackageName != "Aurora")
                    {
                        Title.text = Media.TvShowName.ToUpperInvariant();
                    }
                    else
                    {
                        Title.text = Media.TvShowName;
                    }

                    // Season label is the localized "Synopsis.Season" text, a space, then the
                    // season number.
                    Season.text = string.Format("{0} {1}", LocalizationComponent.TranslateText("Synopsis.Season"), Media.Season);

                    // Episode line reads as the episode number, " : ", then the episode title, and
                    // Update scrolls it when it is wider than its container.
                    Episode.text = string.Format("{0} : {1}", Media.Episode, Media.Title);
                }

                Synopsis.text = Media.Synopsis;

                // The scroll component is looked up once and its scroll coroutine started once;
                // later Init runs find the field set and start nothing.
                if (_repeatScrollComponent == null)
                {
                    _repeatScrollComponent = GetComponentInChildren<RepeatScrollComponent>();

                    if (_repeatScrollComponent != null)
                    {
                        StartCoroutine(_repeatScrollComponent.DoScroll());
                    }
                }

                // Aired holds ticks; only the year is shown, formatted with the invariant culture
                // so its digits don't vary with the locale.
                if (Media.Aired.HasValue)
                {
                    var dateTime = new DateTime(Media.Aired.Value);
                    Aired.text = dateTime.Year.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    Aired.text = string.Empty;
                }

                Rater.SetRating(Media.Rating100);

                SeenStatePanel.SetSeenState(Media.SeenState);

                // Fills duration, audio languages and subtitles from the technical info currently
                // on Media.
                RefreshTechnicalInfos();
            }
            catch (Exception e)
            {
                // Any exception while filling the fields is logged, the fade-in flag is released
                // for anything waiting on it, the controller goes back one menu, and no poster,
                // subtitle, technical or logo work is started.
                Debug.LogError("Something got wrong when parsing media");
                Debug.LogError(e);

                IsFadeInCompleted = true;

                RenvetecController.Instance.GoToPreviousMenu();

                yield break;
            }

            // First pass takes the poster only from cache so Init doesn't wait on the network;
            // when it is not cached, LoadPoster leaves the flag false and the pass in
            // RefreshBackgroundAndPoster loads it after the fade-in.
            yield return StartCoroutine(LoadPoster(true));
            RefreshBackgroundAndPoster();

            // These three coroutines run independently of Init; the logo coroutine itself waits
            // for the poster and the fade-in.
            StartCoroutine(CheckLocalSubtitles());

            StartCoroutine(SetTechnicalInfo());

            StartCoroutine(LoadLogoCoroutine());
        }

        /// <summary>
        /// Starts the network poster load without waiting for it, then restarts the background load
        /// from scratch.
        /// </summary>
        public void RefreshBackgroundAndPoster()
        {
            StartCoroutine(LoadPoster(false));
            RefreshBackground();
        }

        /// <summary>
        ///     Load image coroutine
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadBackground()
        {
            // Overlay image is applied on every call, even when the rest of the load is skipped.
            RenvetecController.Instance.OverlayManager.SetImage(OverlayImage.name, OverlayImage);
            if (!IsSwitchingSynopsis)
            {
                // Runs once per refresh: RefreshBackground clears this flag before starting the
                // load.
                if (IsShowBackgroundCompleted)
                {
                    yield break;
                }

                try
                {
                    // Exiting here still runs the finally block, so a missing button marks the
                    // background as done.
                    if (Button == null)
                    {
                        yield break;
                    }

                    // Equivalent to: load the still background unless animated backgrounds are
                    // allowed and the same animated video is already playing.
                    if (!IsAnimatedBackgroundAllowed() ||
                         (IsAnimatedBackgroundAllowed() && !IsSameVideoPlaying()))
                    {
                        yield return StartCoroutine(
                            RenvetecBusiness.Instance.GetSprite(
                                Media.Background,
                                PictureTypeEnum.Background,
                                _synoSettings.BackgroundWidth,
                                _synoSettings.BackgroundHeight,
                                result =>
                                {
                                    this.BackgroundTexture = result;
                                },
                                true));

                        // A failed download or a switch that started meanwhile stops here, with no
                        // image change and no fade.
                        if (this.BackgroundTexture == null ||
                            IsSwitchingSynopsis)
                        {
                            yield break;
                        }

                        // Only the synopsis the controller treats as current may change the shared
                        // background, but the fade-in tween runs either way.
                        if (RenvetecController.Instance.CurrentSynopsis == this)
                        {
                            RenvetecController.Instance.BackgroundManager.SetImage(Media.Background, BackgroundTexture);
                        }

                        this.RunTween("FadeInBackground");
                    }

                    // Animated background is checked after the still image so the still one is
                    // shown while the video is fetched.
                    AnimatedBackgroundHelper animatedBackgroundHelper = new AnimatedBackgroundHelper();
                    if (animatedBackgroundHelper.IsAnimatedBackgroundsAvailable())
                    {
                        yield return CheckAnimatedBackgroundCoroutine();
                    }
                }
                finally
                {
                    this.IsShowBackgroundCompleted = true;
                }
            }
        }

        /// <summary>
        /// Both the button's own flag and the global default setting must be on.
        /// </summary>
        private bool IsAnimatedBackgroundAllowed()
        {
            return Button.IsAnimatedBackgroundEnabled &&
                   RenvetecBusiness.Instance.Settings.IsAnimatedBackgroundEnabledByDefault;
        }

        /// <summary>
        /// True when the given tick count plus the day span is earlier than now; for a button never
        /// checked the value is 0, so any positive day span is already met.
        /// </summary>
        private bool IsDeadLineMet(long ticksToTest, int days)
        {
            return ticksToTest + (TimeSpan.TicksPerDay * days) < DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Compares the path this button's video would have with the path the background swapper
        /// reports as playing; a blank id never counts as playing.
        /// </summary>
        private bool IsSameVideoPlaying()
        {
            if (string.IsNullOrWhiteSpace(Button.AnimatedBackgroundId))
            {
                return false;
            }
            string tempLocalFileName = Button.AnimatedBackgroundId + ".mp4";
            string tempLocalFilePath = Path.Combine(BusinessPath.AnimatedBackgroundPath, tempLocalFileName);

            return
                (RenvetecController.Instance.BackgroundManager as BackgroundsSwapperComponent).CurrentPlayingVideoPath ==
                tempLocalFilePath;
        }

        private bool DoesLocalAnimatedBackgroundFileExist(string animatedBackgroundId)
        {
            if (string.IsNullOrWhiteSpace(animatedBackgroundId))
            {
                return false;
            }
            return File.Exists(GetLocalAnimatedBackgroundFilePath(animatedBackgroundId));
        }

        /// <summary>
        /// Cached videos live in the animated background folder, named as the id plus ".mp4".
        /// </summary>
        private string GetLocalAnimatedBackgroundFilePath(string animatedBackgroundId)
        {
            return Path.Combine(BusinessPath.AnimatedBackgroundPath, animatedBackgroundId + ".mp4");
        }


        /// <summary>
        /// Decides whether the server must be asked again. With no id known, it asks again after
        /// one day; with an id, it asks when the cached file is missing or the last check is over
        /// three days old. A button never checked (no check time) is asked at once.
        /// </summary>
        private bool DoesItNeedToAskAnimatedBackgroundInfoFromServer(string animatedBackgroundId)
        {
            if (string.IsNullOrWhiteSpace(animatedBackgroundId))
            {
                if (IsDeadLineMet(Button.LastTimeAnimatedBackgroundChecked.GetValueOrDefault(), 1))
                {
                    return true;
                }
            }
            else if (!DoesLocalAnimatedBackgroundFileExist(animatedBackgroundId) || IsDeadLineMet(Button.LastTimeAnimatedBackgroundChecked.GetValueOrDefault(), 3))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Does nothing unless the id is set, this is the current synopsis and the video file is on
        /// disk; the media title is passed along with the path.
        /// </summary>
        private void SetAnimatedBackground(string animatedBackgroundId)
        {
            if (string.IsNullOrWhiteSpace(animatedBackgroundId) ||
                RenvetecController.Instance.CurrentSynopsis != this)
            {
                return;
            }
            string localFilePath = GetLocalAnimatedBackgroundFilePath(animatedBackgroundId);
            if (!File.Exists(localFilePath))
            {
                return;
            }
            (RenvetecController.Instance.BackgroundManager as BackgroundsSwapperComponent).SetAnimatedBackground(Media.Title, localFilePath);
        }

        /// <summary>
        /// Uses cached data when it is recent enough; otherwise asks the server, records the check
        /// time, downloads when needed and applies the result.
        /// </summary>
        private IEnumerator CheckAnimatedBackgroundCoroutine()
        {
            if (Button == null ||
                !IsAnimatedBackgroundAllowed())
            {
                yield break;
            }

            if (!DoesItNeedToAskAnimatedBackgroundInfoFromServer(Button.AnimatedBackgroundId))
            {
                SetAnimatedBackground(Button.AnimatedBackgroundId);
                yield break;
            }

            GetAnimatedBackgroundInfoResult animatedBackgroundInfoResult = null;
            yield return StartCoroutine(GetAnimatedBackgroundInfo(result => animatedBackgroundInfoResult = result));

            // Check time is stored even when the server gives nothing, so with no id the next ask
            // waits one day; with an id and a cached file it waits three.
            Button.LastTimeAnimatedBackgroundChecked = DateTime.UtcNow.Ticks;

            if (animatedBackgroundInfoResult == null ||
                string.IsNullOrWhiteSpace(animatedBackgroundInfoResult.AnimatedBackgroundId))
            {
                yield break;
            }

            // New id is written to the button before downloading, so later checks use it even if
            // the download fails.
            Button.AnimatedBackgroundId = animatedBackgroundInfoResult.AnimatedBackgroundId;

            yield return
                DownloadAnimatedBackgroundIfNeededCoroutine(Button.AnimatedBackgroundId,
                    animatedBackgroundInfoResult.LastModificationTicks);

            SetAnimatedBackground(Button.AnimatedBackgroundId);
        }

        /// <summary>
        /// Downloads when the file is missing or its creation time is earlier than the server's
        /// last modification.
        /// </summary>
        private IEnumerator DownloadAnimatedBackgroundIfNeededCoroutine(string animatedBackgroundId, long lastModificationTicksFromServer)
        {
            if (!DoesLocalAnimatedBackgroundFileExist(animatedBackgroundId) || IsLocalFileOlderThanServerFile(animatedBackgroundId, lastModificationTicksFromServer))
            {
                yield return DownloadAnimatedBackgroundFromServerCoroutine(animatedBackgroundId, Button.Id);
            }
        }

        /// <summary>
        /// Compares the local file's creation time in UTC ticks with the server's modification
        /// ticks; a later server time means the cached file is out of date.
        /// </summary>
        private bool IsLocalFileOlderThanServerFile(string animatedBackgroundId, long lastModificationTicksFromServer)
        {
            DateTime time = File.GetCreationTimeUtc(GetLocalAnimatedBackgroundFilePath(animatedBackgroundId));
            return time.Ticks < lastModificationTicksFromServer;
        }

        /// <summary>
        /// Callback is invoked only on success with a non-null id; on error or no answer the
        /// caller's variable stays null.
        /// </summary>
        private IEnumerator GetAnimatedBackgroundInfo(Action<GetAnimatedBackgroundInfoResult> onResult)
        {
            GetAnimatedBackgroundInfoResult getAnimatedBackgroundInfoResult = null;
            yield return RenvetecClient.GetAnimatedBackgroundInfo(Button.Id, result => getAnimatedBackgroundInfoResult = result);

            if (getAnimatedBackgroundInfoResult == null || getAnimatedBackgroundInfoResult.ErrorCode != Renvetec.Api.Common.ErrorCode.None)
            {
                yield break;
            }

            if (onResult != null &&
                getAnimatedBackgroundInfoResult.AnimatedBackgroundId != null)
            {
                onResult(getAnimatedBackgroundInfoResult);
            }
        }

        private IEnumerator DownloadAnimatedBackgroundFromServerCoroutine(string animatedBackgroundId, Guid buttonGuid)
        {
            GetAnimatedBackgroundResult getAnimatedBackgroundResult = null;
            // Client call is awaited as a nested iterator; its callback stores the response for
            // the checks that follow.
            yield return RenvetecClient.GetAnimatedBackground(animatedBackgroundId, buttonGuid, result => getAnimatedBackgroundResult = result);

            if (getAnimatedBackgroundResult == null || getAnimatedBackgroundResult.ErrorCode != Renvetec.Api.Common.ErrorCode.None)
            {
                yield break;
            }

            if (getAnimatedBackgroundResult.BytesInBase64 == null)
            {
                yield break;
            }

            // Older files are removed before writing because the cleanup pattern also matches the
            // new file's own name, so cleaning afterwards would delete it.
            CleandOldAnimatedBackgroundForItem(animatedBackgroundId);

            // Payload arrives as base64 text and is decoded to raw bytes before being written.
            var binaryData = Convert.FromBase64String(getAnimatedBackgroundResult.BytesInBase64);

            SaveAnimatedBackgroundInCache(animatedBackgroundId, binaryData);
        }

        /// <summary>
        /// Writes the bytes to the id's cache path, replacing any existing file, and returns that
        /// path, or null for a null or empty id.
        /// </summary>
        public string SaveAnimatedBackgroundInCache(string animatedBackgroundId, byte[] data)
        {
            if (string.IsNullOrEmpty(animatedBackgroundId))
            {
                return null;
            }
            string templocalFilePath = GetLocalAnimatedBackgroundFilePath(animatedBackgroundId);
            File.WriteAllBytes(templocalFilePath, data);
            return templocalFilePath;
        }

        private bool CleandOldAnimatedBackgroundForItem(string newAnimatedBackgroundId)
        {
            // Pattern keeps the first two underscore parts plus a wildcard: id "a_b_c" deletes
            // files matching "a_b*" in the cache folder.
            string[] splittedId = newAnimatedBackgroundId.Split('_');

            if (splittedId.Length < 2)
            {
                return false; //should never happend !! but never the less we put a security.
            }

            string wildcardFileName = splittedId[0] + "_" + splittedId[1] + "*";
            DirectoryInfo directoryInfo = new DirectoryInfo(BusinessPath.AnimatedBackgroundPath);
            FileInfo[] deletableFileInfos = directoryInfo.GetFiles(wildcardFileName);
            foreach (FileInfo file in deletableFileInfos)
            {
                file.Delete();
            }
            return true;
        }

        /// <summary>
        /// Works only when the last menu is a movie or TV episode menu and the fade-in has
        /// finished; GetMedias returns the previous id at index 0 and the next at index 2, with
        /// Guid.Empty meaning none.
        /// </summary>
        private void ShowPreviousSynopsis()
        {
            if (RenvetecController.Instance.LastMenuComponent.Menu.Code != Renvetec.Api.Common.MenuCode.Movie &&
                RenvetecController.Instance.LastMenuComponent.Menu.Code != Renvetec.Api.Common.MenuCode.TVEpisode)
            {
                return;
            }
            if (IsSwitchingSynopsis || !IsFadeInCompleted)
            {
                return;
            }
            Guid[] medias = RenvetecController.Instance.LastMenuComponent.GetMedias(Media.Id, false);

            if (medias[0] == Guid.Empty)
            {
                return;
            }

            // Panel leaves to the right and the new synopsis is told to enter with the "FromLeft"
            // tween.
            AnimateOut(Assets.Scripts.Components.AnimationDirection.OnRight, medias[0], true, "FromLeft");
        }

        /// <summary>
        /// Mirror of ShowPreviousSynopsis: uses the next id at index 2, leaves to the left and
        /// enters with "FromRight".
        /// </summary>
        public void ShowNextSynopsis()
        {
            if (RenvetecController.Instance.LastMenuComponent.Menu.Code != Renvetec.Api.Common.MenuCode.Movie &&
                RenvetecController.Instance.LastMenuComponent.Menu.Code != Renvetec.Api.Common.MenuCode.TVEpisode)
            {
                return;
            }

            if (IsSwitchingSynopsis || !IsFadeInCompleted)
            {
                return;
            }
            Guid[] medias = RenvetecController.Instance.LastMenuComponent.GetMedias(Media.Id, false);

            if (medias[2] == Guid.Empty)
            {
                return;
            }

            AnimateOut(Assets.Scripts.Components.AnimationDirection.OnLeft, medias[2], true, "FromRight");
        }

        /// <summary>
        /// Animate out
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="media"></param>
        /// <param name="destroyAfter"></param>
        public void AnimateOut(AnimationDirection direction, object media, bool destroyAfter = true, string animationdirection = null)
        {
            // Set before anything else so loads already in flight drop their results and
            // navigation and play are ignored from here on.
            IsSwitchingSynopsis = true;

            switch (direction)
            {
                case Assets.Scripts.Components.AnimationDirection.OnLeft:
                    // Entry tween is reversed: its target becomes its off-screen start, and its
                    // completion event is replaced, dropping the fade-in listener, so finishing
                    // starts the next synopsis.
                    _fromLeft.ToPosition = _fromLeft.FromPosition;
                    _fromLeft.Method = TweenMethod.To;
                    _fromLeft.OnCompleted = new UnityEvent();
                    _fromLeft.OnCompleted.AddListener(() => OnAnimateOutCompleted(media, destroyAfter, animationdirection));
                    _fromLeft.DoRun();
                    break;

                case Assets.Scripts.Components.AnimationDirection.OnRight:
                    _fromRight.OnCompleted = new UnityEvent();
                    _fromRight.ToPosition = _fromRight.FromPosition;
                    _fromRight.Method = TweenMethod.To;
                    _fromRight.OnCompleted.AddListener(() => OnAnimateOutCompleted(media, destroyAfter, animationdirection));
                    _fromRight.DoRun();
                    break;
            }

            // Background fades out in parallel with the panel slide.
            this.RunTween("FadeOutBackground");
        }

        private void OnAnimateOutCompleted(object media, bool destroyAfter = true, string animationdirection = null)
        {
            // A Guid is a media in the last menu and a Button is shown directly; any other object
            // starts nothing, leaving this instance in its switching state.
            if (media is Guid)
            {
                StartCoroutine(ShowSynopsis((Guid)media, destroyAfter, animationdirection));
            }
            else if (media is Renvetec.Api.Common.Button)
            {
                StartCoroutine(ShowSynopsisForNextEpisode((Renvetec.Api.Common.Button)media, destroyAfter, animationdirection));
            }
        }

        /// <summary>
        /// Show synopsis
        /// </summary>
        public IEnumerator ShowSynopsis(Guid mediaId, bool destroyAfter = true, string animationdirection = null)
        {
            // Next synopsis is shown through the controller first; this one is closed only
            // afterwards and only when destroyAfter is true.
            yield return StartCoroutine(RenvetecController.Instance.ShowMediaCoroutine(RenvetecController.Instance.LastMenuComponent.GetButton(mediaId), animationdirection));

            if (destroyAfter)
            {
                DestroyMe();
            }
        }

        public IEnumerator ShowSynopsisForNextEpisode(Renvetec.Api.Common.Button mediaButton, bool destroyAfter = true, string animationdirection = null)
        {
            yield return StartCoroutine(RenvetecController.Instance.ShowMediaCoroutine(mediaButton, animationdirection));

            if (destroyAfter)
            {
                DestroyMe();
            }
        }

        /// <summary>
        /// Destroy this synopsis
        /// </summary>
        public void DestroyMe()
        {
            // Closing goes through the controller rather than destroying the game object here.
            RenvetecController.Instance.CloseSynopsis(this);
        }

        /// <summary>
        /// Reapplies background and overlay images, then replaces any running Anim so a single
        /// half-second animation drives the canvas alpha from 0 to 1.
        /// </summary>
        public override void FadeIn()
        {
            if (RenvetecController.Instance.CurrentSynopsis == this)
            {
                RenvetecController.Instance.BackgroundManager.SetImage(Media.Background, BackgroundTexture);
            }
            RenvetecController.Instance.OverlayManager.SetImage(OverlayImage.name, OverlayImage);
            var anim = GetComponent<Anim>();

            if (anim != null)
            {
                Destroy(anim);
            }

            anim = gameObject.AddComponent<Anim>();
            anim.Duration = .5f;
            anim.OnStart = () =>
                           {
                               GetComponent<CanvasGroup>().alpha = 0;
                           };
            anim.OnProgress = alpha =>
                              {
                                  GetComponent<CanvasGroup>().alpha = alpha;
                              };
            anim.OnFinish = () =>
                            {
                                GetComponent<CanvasGroup>().alpha = 1;
                            };
        }

        /// <summary>
        /// Mirror of FadeIn: alpha is 1 minus progress, so progress 0.25 gives 0.75, ending at 0.
        /// </summary>
        public override void FadeOut()
        {
            var anim = GetComponent<Anim>();

            if (anim != null)
            {
                Destroy(anim);
            }

            anim = gameObject.AddComponent<Anim>();
            anim.Duration = .5f;
            anim.OnStart = () =>
                           {
                               GetComponent<CanvasGroup>().alpha = 1;
                           };
            anim.OnProgress = alpha =>
                              {
                                  GetComponent<CanvasGroup>().alpha = 1 - alpha;
                              };
            anim.OnFinish = () =>
                            {
                                GetComponent<CanvasGroup>().alpha = 0;
                            };
        }

        /// <summary>
        /// Mounts the media path, lists subtitle files beside the media on a worker thread, adds
        /// the technical info subtitles, and shows the merged list; finding none does not hide the
        /// panel.
        /// </summary>
        public IEnumerator CheckLocalSubtitles()
        {
            AbstractPathHelper pathHelper = PathHelperFactory.Create();

            if (pathHelper == null)
            {
                yield break;
            }

            MountResult mountResult = null;

            yield return StartCoroutine(pathHelper.GetContextualMediaPathCoroutine(Media.Path, false, cmp => mountResult = cmp));

            string contextualMediaPath = null;

            // Only a mounted result continues, so the following check always takes its branch.
            if (mountResult == null || mountResult.MountErrorCode != MountErrorCode.Mounted)
            {
                yield break;
            }

            if (mountResult.MountErrorCode == MountErrorCode.Mounted)
            {
                contextualMediaPath = mountResult.MountedPath;
            }

            List<string> subtitles = null;

            // List is created inside the thread; an exception is logged and keeps whatever entries
            // were added before it.
            var task = new ThreadedMethod(() =>
                                          {
                                              try
                                              {
                                                  subtitles = new List<string>();

                                                  if (!String.IsNullOrEmpty(contextualMediaPath))
                                                  {
                                                      subtitles.AddRange(ExternalSubtitles.GetExternalSubtitles(contextualMediaPath));
                                                  }

                                                  if (!string.IsNullOrEmpty(Media.TechnicalInfo.Subtitles))
                                                  {
                                                      string[] subtitleslanguaces = Media.TechnicalInfo.Subtitles.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                                      subtitles.AddRange(subtitleslanguaces);
                                                  }
                                              }
                                              catch (Exception e)
                                              {
                                                  Debug.LogError("Something got wrong when parsing external subtitles");
                                                  Debug.LogError(e);
                                              }
                                          });

            // Waits for the thread without blocking the main thread.
            yield return StartCoroutine(task.WaitThreadOver());

            if (subtitles != null && subtitles.Count > 0)
            {
                SubtitlesPanel.SetActive(true);

                // Entries are upper-cased before Distinct, so "en", "EN" and "fre" become "EN,
                // FRE".
                string subs = string.Join(", ", subtitles.Select(k => k.ToUpper()).Distinct().ToArray());
                SubtitlesPanel.GetComponentInChildren<Text>().text = subs;
            }
        }

        /// <summary>
        /// Set technical information
        /// </summary>
        /// <returns></returns>
        private IEnumerator SetTechnicalInfo()
        {
            // Computes technical information from the media first and runs the heavier scan and
            // server update only when the helper says a scan is needed.
            var ti = new TechnicalInfoHelper();
            ti.ComputeTechnicalInformation(Media);

            if (ti.IsMediaInfoScanNeeded(Media))
            {
                yield return SetTechnicalInfoCoroutine();
            }
        }

        /// <summary>
        /// Forced path always scans locally and sends the result with ForceTechnicalInfo, replacing
        /// the stored info instead of merging.
        /// </summary>
        public void ForceRetrieveMediaInfo()
        {
            StartCoroutine(SetTechnicalInfoCoroutine(true));
        }

        /// <summary>
        /// Mounts the media, mounts an ISO when needed, analyses the file or folder on a worker
        /// thread and unmounts; OnResult is invoked on that worker thread, so it should only store
        /// the value.
        /// </summary>
        private IEnumerator CheckTrueMediaInfo(Action<Renvetec.Api.Common.TechnicalInfo> OnResult)
        {
            AbstractPathHelper pathHelper = PathHelperFactory.Create();
            if (pathHelper == null)
            {
                // Early exits clear the progress flag; SetTechnicalInfoCoroutine continues with
                // the stored info regardless.
                IsMediaInfoInProgress = false;
                yield break;
            }

            AbstractMediaInfoHelper mediaInfoHelper = FactoryMediaInfoHelper.Create();
            // MountResult is owned and disposed here, after the thread finished and any ISO was
            // unmounted; CopyFrom copies the callback's result into it.
            using (MountResult mountResult = new MountResult())
            {
                yield return StartCoroutine(pathHelper.GetContextualMediaPathCoroutine(Media.Path, false, cmp => mountResult.CopyFrom(cmp)));

                string contextualMediaPath = mountResult.MountedPath;

                if (string.IsNullOrEmpty(contextualMediaPath))
                {
                    IsMediaInfoInProgress = false;
                    yield break;
                }

                bool isIso = false;

                // An ISO path is mounted through the firmware bridge and its mounted root's
                // "disk/" folder is analysed instead.
                if (contextualMediaPath.EndsWith(".iso", StringComparison.InvariantCultureIgnoreCase))
                {
                    var pluginBridge = new RenvetecPluginFirmwareBridge();
                    pluginBridge.MountIso(contextualMediaPath);
                    contextualMediaPath = RenvetecPluginFirmwareBridge.MountRoot + "disk/";
                    isIso = true;
                }

                ThreadedMethod task =
                                new ThreadedMethod(() =>
                                                   {
                                                       if (String.IsNullOrEmpty(contextualMediaPath))
                                                       {
                                                           return;
                                                       }

                                                       // Culture for the analysis comes from the language
                                                       // setting.
                                                       CultureInfo cultureInfo =
                                                           new CultureInfo(RenvetecBusiness.Instance.Settings.Language);

                                                       // A folder, such as a disc structure, is analysed
                                                       // with size 0; a single file passes its length in
                                                       // bytes.
                                                       if (Directory.Exists(contextualMediaPath)) //its a directory (BDMV) !
                                                       {
                                                           if (OnResult != null)
                                                           {
                                                               OnResult(AnalyseHelper.GetInfo(contextualMediaPath, 0, cultureInfo, mediaInfoHelper));
                                                           }
                                                       }
                                                       else
                                                       {
                                                           //real file, not directory.
                                                           FileInfo fi = new FileInfo(contextualMediaPath);
                                                           if (OnResult != null)
                                                           {
                                                               OnResult(AnalyseHelper.GetInfo(contextualMediaPath, fi.Length, cultureInfo, mediaInfoHelper));
                                                           }
                                                       }
                                                   });

                yield return StartCoroutine(task.WaitThreadOver());

                // ISO is unmounted only after the analysis thread has finished.
                if (isIso)
                {
                    var pluginBridge = new RenvetecPluginFirmwareBridge();
                    pluginBridge.UMountIso();
                }
            }
        }

        /// <summary>
        /// Starts from the stored scanned info; because &amp;&amp; binds tighter, a scan runs when
        /// forced, or when the player supports media info and none is stored yet.
        /// </summary>
        private IEnumerator SetTechnicalInfoCoroutine(bool forced = false)
        {
            Renvetec.Api.Common.TechnicalInfo technicalFromMediaInfo = Media.TrueTechnicalInfo;

            IsMediaInfoInProgress = true;

            var pluginBridge = new RenvetecPluginFirmwareBridge();
            pluginBridge.GetModelName();
            
            if (forced ||
                 pluginBridge.IsPlayerMediaInfoAvailable() &&
                Media.TrueTechnicalInfo == null)
            {
                yield return CheckTrueMediaInfo(k => technicalFromMediaInfo = k);
            }

            // Normal path sends the info and merges the server's answer, or the local result if
            // the server gives none, into missing fields only; the forced path replaces the whole
            // info instead.
            if (!forced)
            {
                SetTechnicalInfoResult resultFromServer = null;
                yield return StartCoroutine(RenvetecClient.SetTechnicalInfo(Media.Id, technicalFromMediaInfo, r => resultFromServer = r));

                if (resultFromServer == null ||
                    resultFromServer.TechnicalInfo == null)
                {
                    UpdateTechnicalInfosWithNewData(technicalFromMediaInfo);
                }
                else
                {
                    UpdateTechnicalInfosWithNewData(resultFromServer.TechnicalInfo);
                }
            }
            else
            {
                ForceTechnicalInfoResult forcedResultFromServer = null;
                yield return StartCoroutine(RenvetecClient.ForceTechnicalInfo(Media.Id, technicalFromMediaInfo, r => forcedResultFromServer = r));

                if (forcedResultFromServer == null ||
                    forcedResultFromServer.TechnicalInfo == null)
                {
                    UpdateInfosFromNewTechnicalInfos(technicalFromMediaInfo);
                }
                else
                {
                    UpdateInfosFromNewTechnicalInfos(forcedResultFromServer.TechnicalInfo);
                }
            }

            RefreshTechnicalInfos();
            // The refresh shows the technical info's subtitles only: add the files beside the media again.
            StartCoroutine(CheckLocalSubtitles());
            // Menu button is redrawn because its definition and container may have changed.
            RefreshButton();

            IsMediaInfoInProgress = false;
            // Logo flag is cleared so the restarted logo coroutine rebuilds the logos instead of
            // exiting at once.
            IsShowLogoCompleted = false;
            StartCoroutine(LoadLogoCoroutine());
        }

        /// <summary>
        /// Asks the last menu, when it has a MenuComponent, to redraw this synopsis's button.
        /// </summary>
        private void RefreshButton()
        {
            MenuComponent menu = RenvetecController.Instance.LastMenuComponent.GetComponent<MenuComponent>();
            if (menu != null)
            {
                menu.RefreshButton(this.Button);
            }
        }

        /// <summary>
        /// Null is ignored; otherwise the info replaces Media's and its definition and container
        /// are copied onto the button.
        /// </summary>
        private void UpdateInfosFromNewTechnicalInfos(Renvetec.Api.Common.TechnicalInfo infos)
        {
            if (infos == null)
            {
                return;
            }
            this.Media.TechnicalInfo = infos;
            this.Button.VideoDefinition = infos.VideoDefinition;
            this.Button.Container = infos.Container;
        }

        /// <summary>
        /// Fills only fields that are null (strings), 0 (runtime) or without value (color depth),
        /// and only from non-empty new values; an existing empty string is not replaced, and
        /// subtitles are not among the merged fields.
        /// </summary>
        private void UpdateTechnicalInfosWithNewData(Renvetec.Api.Common.TechnicalInfo newTechnical)
        {
            if (newTechnical == null)
            {
                return;
            }
            if (Media.TechnicalInfo.AudioChannels == null &&
                !string.IsNullOrEmpty(newTechnical.AudioChannels))
            {
                Media.TechnicalInfo.AudioChannels = newTechnical.AudioChannels;
            }

            if (Media.TechnicalInfo.AudioCodec == null &&
                !string.IsNullOrEmpty(newTechnical.AudioCodec))
            {
                Media.TechnicalInfo.AudioCodec = newTechnical.AudioCodec;
            }

            if (Media.TechnicalInfo.AudioFormatProfile == null &&
                !string.IsNullOrEmpty(newTechnical.AudioFormatProfile))
            {
                Media.TechnicalInfo.AudioFormatProfile = newTechnical.AudioFormatProfile;
            }

            if (Media.TechnicalInfo.AudioLanguages == null &&
                !string.IsNullOrEmpty(newTechnical.AudioLanguages))
            {
                Media.TechnicalInfo.AudioLanguages = newTechnical.AudioLanguages;
            }

            if (Media.TechnicalInfo.Container == null &&
                !string.IsNullOrEmpty(newTechnical.Container))
            {
                Media.TechnicalInfo.Container = newTechnical.Container;
            }

            if (Media.TechnicalInfo.VideoAspectRatio == null &&
                !string.IsNullOrEmpty(newTechnical.VideoAspectRatio))
            {
                Media.TechnicalInfo.VideoAspectRatio = newTechnical.VideoAspectRatio;
            }

            if (Media.TechnicalInfo.VideoCodec == null &&
                !string.IsNullOrEmpty(newTechnical.VideoCodec))
            {
                Media.TechnicalInfo.VideoCodec = newTechnical.VideoCodec;
            }

            if (Media.TechnicalInfo.VideoDefinition == null &&
                !string.IsNullOrEmpty(newTechnical.VideoDefinition))
            {
                Media.TechnicalInfo.VideoDefinition = newTechnical.VideoDefinition;
            }

            if (Media.TechnicalInfo.VideoFramerate == null &&
                !string.IsNullOrEmpty(newTechnical.VideoFramerate))
            {
                Media.TechnicalInfo.VideoFramerate = newTechnical.VideoFramerate;
            }

            if (Media.TechnicalInfo.Runtime == 0 &&
                newTechnical.Runtime != 0)
            {
                Media.TechnicalInfo.Runtime = newTechnical.Runtime;
            }

            if (!Media.TechnicalInfo.VideoColorDepth.HasValue)
            {
                if (newTechnical.VideoColorDepth.HasValue)
                {
                    Media.TechnicalInfo.VideoColorDepth = newTechnical.VideoColorDepth;
                }
            }

            if (Media.TechnicalInfo.HDR == null &&
                !string.IsNullOrEmpty(newTechnical.HDR))
            {
                Media.TechnicalInfo.HDR = newTechnical.HDR;
            }

            // Copies the merged definition and container onto the button.
            UpdateInfosFromNewTechnicalInfos(Media.TechnicalInfo);
        }

        /// <summary>
        /// Language panel is hidden for empty or "N/A"; otherwise entries split on commas and
        /// spaces are de-duplicated, joined and upper-cased, so "fre, eng,fre" gives "FRE, ENG".
        /// </summary>
        private void RefreshTechnicalInfos()
        {
            // Load several informations
            try
            {
                Duration.text = RuntimeToString.FormatForMovie(Media.TechnicalInfo.Runtime);

                if (string.IsNullOrEmpty(Media.TechnicalInfo.AudioLanguages) ||
                     Media.TechnicalInfo.AudioLanguages == "N/A")
                {
                    LanguagePanel.SetActive(false);
                }
                else
                {
                    LanguagePanel.SetActive(true);

                    string[] languages = Media.TechnicalInfo.AudioLanguages.Split(new[] { ',', ' ' },
                        StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();
                    string lang = string.Join(", ", languages).ToUpper();
                    LanguagePanel.GetComponentInChildren<Text>().text = lang;
                }

                // Shows only the technical info's subtitles and hides the panel when there are
                // none; CheckLocalSubtitles adds the files beside the media afterwards.
                if (!string.IsNullOrEmpty(Media.TechnicalInfo.Subtitles))
                {
                    SubtitlesPanel.SetActive(true);
                    string[] subittles =
                        Media.TechnicalInfo.Subtitles.Split(new[] { ',', ' ' },
                            StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();
                    string subs = string.Join(", ", subittles).ToUpper();
                    SubtitlesPanel.GetComponentInChildren<Text>().text = subs;
                }
                else
                {
                    SubtitlesPanel.SetActive(false);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Something got wrong when parsing media");
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Awake this component.
        /// </summary>
        private IEnumerator Start()
        {
            // Runs when Unity starts the component and again from RefreshItSelf; each run
            // positions the panel, adds tweens, awaits Init, then animates in.
            Canvas.worldCamera = RootController.Instance.MainCamera;

            var settings = RenvetecBusiness.Instance.Settings;

            var themeDefinitionLoader = new ThemeDefinitionLoader(settings.Theme);

            var main_rect_t = MainPanel.GetComponent<TweenRectTransform>();

            // Theme's vertical position becomes the main tween's target before AddAnimationTweens
            // reads it as the center.
            if (Media.Type == Renvetec.Api.Common.MediaType.Movie || Media.Type == Renvetec.Api.Common.MediaType.Custom)
            {
                main_rect_t.ToPosition = new Vector3(0,
                    themeDefinitionLoader.GetMovieSynopsisVerticalPosition(),
                    0);
            }
            else if (Media.Type == Renvetec.Api.Common.MediaType.TvShow)
            {
                main_rect_t.ToPosition = new Vector3(0,
                    themeDefinitionLoader.GetTvShowSynopsisVerticalPosition(),
                    0);
            }

            AddAnimationTweens();

            _initCoroutine = StartCoroutine(Init(Media));

            // Waits for Init, including the cache-only poster pass, before making the panel
            // visible.
            yield return _initCoroutine;

            GetComponent<CanvasGroup>().alpha = 1.0f;
            this.RunTween(string.IsNullOrEmpty(AnimationDirection) ? "SynoPanel" : AnimationDirection);

            yield return StartCoroutine(ShowHelpMenuButtonTooltip());
        }

        
        /// <summary>
        /// Shows the left/right help once: skipped if already recorded, outside movie and TV
        /// episode menus, or when neither neighbour exists.
        /// </summary>
        private IEnumerator ShowHelpMenuButtonTooltip()
        {
            if (RenvetecBusiness.Instance.Configuration.IsSequenceDone(TooltipSequences.HelpLeftRightButton.ToString()))
            {
                yield break;
            }
            if (RenvetecController.Instance.LastMenuComponent.Menu.Code != Renvetec.Api.Common.MenuCode.Movie &&
                RenvetecController.Instance.LastMenuComponent.Menu.Code != Renvetec.Api.Common.MenuCode.TVEpisode)
            {
                yield break;
            }
            Guid[] medias = RenvetecController.Instance.LastMenuComponent.GetMedias(Media.Id, false);
            if (medias[0] == Guid.Empty &&
                medias[2] == Guid.Empty)
            {
                yield break;
            }
            wizard = null;
            yield return
                StartCoroutine(
                    Prefabs.Instance.InstanciateAssetBundleView<WizardComponent>(
                        "ContextualViews/Helpers/Wizard",
                        RenvetecController.Instance.CanvasScaler,
                        result =>
                        {
                            wizard = result;
                        }));
            if (wizard == null)
            {
                yield break;
            }
            // Runs on the root controller, so the wizard coroutine is not tied to this component's
            // lifetime.
            yield return
                RootController.Instance.StartCoroutine(
                    wizard.GetComponent<WizardComponent>().Show(new WizardEnum[] { WizardEnum.LeftRightButtons }));
            // Sequence is recorded as done only after the wizard has finished showing.
            RenvetecBusiness.Instance.Configuration.UpdateSequenceState(TooltipSequences.HelpLeftRightButton.ToString(), true);
        }

        /// <summary>
        /// Add animations "tweens"
        /// </summary>
        private void AddAnimationTweens()
        {
            // Center is the main tween's target, or zero when there is no such tween; with a
            // reference width of 1920 and center (0, 50, 0), entry starts at (-1920, 50, 0) or
            // (1920, 50, 0).
            Vector3 center_position = Vector3.zero;
            TweenRectTransform main_rect_t = MainPanel.GetComponent<TweenRectTransform>();

            if (main_rect_t != null)
            {
                center_position = main_rect_t.ToPosition;
            }

            _fromLeft = MainPanel.AddComponent<TweenRectTransform>();
            _fromLeft.Duration = .75f;
            _fromLeft.PosXCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            _fromLeft.PosYCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            _fromLeft.PosZCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            // Left offset passes through Convert.ToInt32, which rounds to a whole number, while
            // the right offset uses the width as is.
            _fromLeft.FromPosition = center_position + new Vector3(System.Convert.ToInt32(ScreenHelper.ReferenceWidth) * -1, 0, 0);
            _fromLeft.ToPosition = center_position;
            _fromLeft.OnCompleted = new UnityEvent();
            // Either tween finishing marks the fade-in complete, whichever direction was used to
            // enter.
            _fromLeft.OnCompleted.AddListener(OnFadeInCompleted);
            _fromLeft.Name = "FromLeft";

            _fromRight = MainPanel.AddComponent<TweenRectTransform>();
            _fromRight.Duration = .75f;
            _fromRight.PosXCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            _fromRight.PosYCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            _fromRight.PosZCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            _fromRight.FromPosition = center_position + new Vector3(ScreenHelper.ReferenceWidth, 0, 0);
            _fromRight.ToPosition = center_position;
            _fromRight.OnCompleted = new UnityEvent();
            _fromRight.OnCompleted.AddListener(OnFadeInCompleted);
            _fromRight.Name = "FromRight";
        }

        public override void OnFadeInCompleted()
        {
            IsFadeInCompleted = true;
        }

        /// <summary>
        ///     Load image coroutine
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadPoster(bool onlyIfInCache)
        {
            // Skipped once done or while switching; a cache-only call not finding the picture
            // leaves the flag false, and a network call first waits for the fade-in.
            if (!IsShowPosterCompleted)
            {
                if (IsSwitchingSynopsis)
                {
                    yield break;
                }

                if (onlyIfInCache)
                {
                    if (!RenvetecBusiness.Instance.IsPictureInCache(Media.Poster,
                        PictureTypeEnum.Poster,
                        _synoSettings.PosterWidth,
                        _synoSettings.PosterHeight))
                    {
                        yield break;
                    }
                }
                else
                {
                    yield return new WaitUntil(() => IsFadeInCompleted);
                }

                try
                {
                    // Loading indicator lasts for the download and setup; it is disposed when the
                    // using block exits, including on early exit.
                    using (new LoadingItem())
                    {
                        yield return StartCoroutine(
                            RenvetecBusiness.Instance.GetSprite(
                                Media.Poster,
                                PictureTypeEnum.Poster,
                                _synoSettings.PosterWidth,
                                _synoSettings.PosterHeight,
                                result =>
                                {
                                    this._posterSprite = result;
                                },
                                true));

                        if (_posterSprite == null ||
                            IsSwitchingSynopsis)
                        {
                            yield break;
                        }

                        PosterImage.sprite = _posterSprite;
                        // Aspect ratio and size come from the texture: 1000 by 1500 gives 0.667
                        // and a 1000 by 1500 size delta.
                        PosterImage.GetComponent<AspectRatioFitter>().aspectRatio = (float)_posterSprite.texture.width / _posterSprite.texture.height;
                        PosterImage.rectTransform.sizeDelta = new Vector2(_posterSprite.texture.width, _posterSprite.texture.height);
                    }
                }
                finally
                {
                    this.IsShowPosterCompleted = true;
                }
            }
        }

        /// <summary>
        /// ResetFlags compares the new media with the current one before Init replaces it; fade-in
        /// is marked complete directly because no slide tween runs.
        /// </summary>
        public void Refresh(Media media = null)
        {
            ResetFlags(media);
            _initCoroutine = StartCoroutine(Init((media == null) ? Media : media));
            OnFadeInCompleted();
        }

        /// <summary>
        /// Clears the done flag first so LoadBackground does not exit at once.
        /// </summary>
        public void RefreshBackground()
        {
            this.IsShowBackgroundCompleted = false;
            StartCoroutine(LoadBackground());
        }

        /// <summary>
        /// Reset flags if media is different from current one.
        /// </summary>
        /// <param name="media"></param>
        private void ResetFlags(Media media)
        {
            // Null media resets nothing, so a plain Refresh keeps the loaded poster and logos;
            // poster and background are compared with !=, while logos are always reset.
            if (media == null)
            {
                return;
            }
            if (media.Poster != Media.Poster)
            {
                IsShowPosterCompleted = false;
            }
            if (media.Background != Media.Background)
            {
                IsShowBackgroundCompleted = false;
            }

            IsShowLogoCompleted = false;
        }

        /// <summary>
        /// Refresh this synopsis.
        /// </summary>
        public void RefreshItSelf()
        {
            // Clears logos and reruns Start, repositioning the panel and running Init again.
            LogoContainer.ClearChilds();
            StartCoroutine(Start());
        }

        /// <summary>
        ///     Loads logo coroutine
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadLogoCoroutine()
        {
            // Already built logos return at once; otherwise it waits for poster and fade-in, then
            // polls WaitOne(0) each frame so only one coroutine builds logos at a time.
            if (IsShowLogoCompleted)
            {
                yield break;
            }

            try
            {
                yield return new WaitUntil(() => IsShowPosterCompleted && IsFadeInCompleted);

                // WaitOne(0) returns at once: true takes the signal and resets the event, false
                // retries next frame; the finally block signals it again.
                yield return new WaitUntil(() => _isShowingLogo.WaitOne(0));

                LogoContainer.ClearChilds();

                // Logos are added in a fixed order: aspect ratio, audio codec, channels,
                // container, video codec, frame rate, then resolution and HDR.
                if (!string.IsNullOrEmpty(Media.TechnicalInfo.VideoAspectRatio))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.VideoAspectRatio));
                }

                if (!string.IsNullOrEmpty(Media.TechnicalInfo.AudioCodec))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.AudioCodec));
                }

                if (!string.IsNullOrEmpty(Media.TechnicalInfo.AudioChannels))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.AudioChannels));
                }

                if (!string.IsNullOrEmpty(Media.TechnicalInfo.Container))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.Container));
                }

                if (!string.IsNullOrEmpty(Media.TechnicalInfo.VideoCodec))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.VideoCodec));
                }

                if (!string.IsNullOrEmpty(Media.TechnicalInfo.VideoFramerate))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.VideoFramerate));
                }

                // With both definition and HDR, the combined type draws the resolution then the
                // HDR logo; otherwise whichever one is present is drawn.
                if (!string.IsNullOrWhiteSpace(Media.TechnicalInfo.VideoDefinition) &&
                    !string.IsNullOrWhiteSpace(Media.TechnicalInfo.HDR))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.VideoResolutionHDR));
                }
                else if (!string.IsNullOrWhiteSpace(Media.TechnicalInfo.VideoDefinition))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.VideoResolution));
                }
                else if (!string.IsNullOrWhiteSpace(Media.TechnicalInfo.HDR))
                {
                    yield return StartCoroutine(InstanciateLogos(Media.TechnicalInfo, LogoType.HDR));
                }

                // Short pause before the flag is set and the lock released.
                yield return new WaitForSeconds(.5f);
            }
            finally
            {
                this.IsShowLogoCompleted = true;
                _isShowingLogo.Set();
            }
        }

        /// <summary>
        /// Launch over
        /// </summary>
        public void LaunchOver(BaseEventData eventData)
        {
            // Only a left pointer click opens the overlay; other events are ignored.
            var pointerEventData = eventData as PointerEventData;

            if (pointerEventData != null &&
                pointerEventData.button == PointerEventData.InputButton.Left)
            {
                // Open overlay
                LaunchOverAction();
            }
        }

        public void LaunchOverAction()
        {
            // Needs no overlay already open, a finished fade-in and no switch in progress.
            if (!IsOverlayPlayerOn
                && IsFadeInCompleted
                && !IsSwitchingSynopsis
                )
            {
                var pluginBridge = new RenvetecPluginFirmwareBridge();

                if (pluginBridge.IsPlayerDirectOutputAvailable())
                {
                    // With direct output, a running media info scan defers the overlay; a second
                    // press while a deferral is pending starts nothing more.
                    if (!IsMediaInfoInProgress)
                    {
                        StartCoroutine(ShowPlayOverlay());
                    }
                    else if (startVideoCoroutine == null)
                    {
                        startVideoCoroutine = StartCoroutine(LaunchVideoAfterMediaInfo());
                    }
                }
                else
                {
                    StartCoroutine(ShowPlayOverlay());
                }
            }
        }

        /// <summary>
        /// Handle of the pending deferred launch started by LaunchOverAction.
        /// </summary>
        private Coroutine startVideoCoroutine;

        /// <summary>
        /// Waits frame by frame until the media info scan ends, then opens the overlay.
        /// </summary>
        IEnumerator LaunchVideoAfterMediaInfo()
        {
            yield return new WaitUntil(() => !IsMediaInfoInProgress);
            StartCoroutine(ShowPlayOverlay());
        }

        /// <summary>
        /// Instantiates the overlay view from the asset bundle under the controller's canvas; a
        /// failed load leaves IsOverlayPlayerOn false.
        /// </summary>
        IEnumerator ShowPlayOverlay()
        {
            SynopsisPlayerMediaComponent synopsisMedia = null;

            yield return
                StartCoroutine(
                    Prefabs.Instance.InstanciateAssetBundleView<SynopsisPlayerMediaComponent>(
                        "ContextualViews/PlayOverlay/SynopsisMedia",
                        RenvetecController.Instance.Canvas,
                        result =>
                        {
                            synopsisMedia = result;
                        }));

            if (synopsisMedia == null)
            {
                yield break;
            }

            // Overlay gets this synopsis's media and a reference back to this component.
            OverSyno = synopsisMedia.gameObject;
            IsOverlayPlayerOn = true;
            OverSyno.GetComponent<SynopsisPlayerMediaComponent>().Media = Media;
            OverSyno.GetComponent<SynopsisPlayerMediaComponent>().Parent = this;
        }

        /// <summary>
        /// Instanciate logo
        /// </summary>
        /// <param name="technicalInfo"></param>
        /// <param name="logoType"></param>
        /// <returns></returns>
        private IEnumerator InstanciateLogos(Renvetec.Api.Common.TechnicalInfo technicalInfo, LogoType logoType)
        {
            // Logos are scaled to 0.8 for the assets package named "Default" and to 1 otherwise.
            float scaleLogoFactor = 1;
            if (RenvetecBusiness.Instance.ThemeSettings.AssetsPackageName == "Default")
            {
                scaleLogoFactor = 0.8f;
            }

            // An image logo is used when the converter yields a path and the sprite loads; its
            // preferred size is texture size times scale, so 200 by 100 becomes 160 by 80.
            string path = Converter.GetImagePathFromType(technicalInfo, logoType);
            Sprite spriteLogo = null;

            if (!string.IsNullOrEmpty(path))
            {
                spriteLogo = RenvetecBusiness.Instance.GetSpriteFromResource(path);

                if (spriteLogo != null)
                {
                    // Logo trouvé on le met
                    var localLogo = GUIHelper.Instanciate(LogoPrefab, LogoContainer);
                    LogoComponent logo = localLogo.GetComponentInChildren<LogoComponent>();
                    logo.LogoText.gameObject.SetActive(false);
                    var image = logo.LogoImage.GetComponentInChildren<Image>();
                    image.sprite = spriteLogo;
                    var layoutElement = image.GetComponent<LayoutElement>();
                    layoutElement.preferredWidth = spriteLogo.texture.width * scaleLogoFactor;
                    layoutElement.preferredHeight = spriteLogo.texture.height * scaleLogoFactor;
                }
            }

            // Fallback when no image was found: a text logo built from the raw value.
            if (spriteLogo == null)
            {
                string str = "";
                switch (logoType)
                {
                    case LogoType.AudioCodec:
                        str = Converter.GetBestAudioCodecMatch(technicalInfo.AudioCodec, technicalInfo.AudioFormatProfile);
                        break;

                    case LogoType.AudioChannels:
                        str = technicalInfo.AudioChannels;
                        break;

                    case LogoType.Container:
                        str = technicalInfo.Container;
                        break;

                    case LogoType.VideoAspectRatio:
                        str = technicalInfo.VideoAspectRatio;
                        // Final ".1" is replaced with ":1", so "2.35.1" becomes "2.35:1".
                        if (str != null &&
                            str.EndsWith(".1"))
                        {
                            // les mkv sont exprimés en 2.35 1 alors que les standards disent 2.35:1
                            str = str.Substring(0, str.Length - 2) + ":1";
                        }
                        break;

                    case LogoType.VideoCodec:
                        str = technicalInfo.VideoCodec;
                        break;

                    case LogoType.VideoColorDepth:
                        str = technicalInfo.VideoColorDepth + "-bit";
                        break;

                    case LogoType.VideoFramerate:
                        str = technicalInfo.VideoFramerate;
                        // Pattern is digits, any character, then three digits, so a match
                        // guarantees at least five characters: "23.976" becomes "23.97Hz" and
                        // "119.880" becomes "119.8Hz".
                        if (new Regex(@"[0-9]+(.)[0-9][0-9][0-9]").Match(str).Success)
                        {
                            str = str.Substring(0, 5) + "Hz";
                        }
                        break;

                    // Nested calls run as sub-iterators, each with its own short pause; yield
                    // break skips this call's own text logo and pause.
                    case LogoType.VideoResolutionHDR:

                        // Affiche d'abord la résolution
                        yield return InstanciateLogos(technicalInfo, LogoType.VideoResolution);
                        // Affiche ensuite le logo HDR
                        yield return InstanciateLogos(technicalInfo, LogoType.HDR);
                        yield break;
                    case LogoType.VideoResolution:
                        // 0 = SD --> N'affiche rien
                        if (technicalInfo.VideoDefinition == "0")
                            yield break;
                        str = technicalInfo.VideoDefinition;
                        break;

                    case LogoType.HDR:
                        // Blank HDR draws nothing.
                        if (string.IsNullOrWhiteSpace(technicalInfo.HDR))
                            yield break;
                        str = technicalInfo.HDR;
                        break;
                }

                var localText = GUIHelper.Instanciate(LogoPrefab, LogoContainer);
                LogoComponent logoText = localText.GetComponentInChildren<LogoComponent>();
                logoText.LogoImage.gameObject.SetActive(false);
                var text = logoText.LogoText.GetComponentInChildren<Text>();
                // Font size is scaled and truncated: 30 times 0.8 gives 24.
                text.fontSize = (int)(text.fontSize * scaleLogoFactor);
                text.text = str;
            }

            // wait 100msec to be smooth with logos ! :P
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Ends the help wizard, frees the poster sprite, stops Init, then destroys the children of
        /// every child canvas and the canvas components.
        /// </summary>
        public void OnDestroy()
        {
            // Destroy wizard first
            if (wizard != null)
                wizard.ForceEnd();

            if (_posterSprite != null)
            {
                PosterImage.sprite = null;
                // Sprite is destroyed after detaching it from the image so the image holds no
                // destroyed sprite.
                Destroy(_posterSprite);
                _posterSprite = null;
            }

            // Stop jobs
            StopCoroutine(_initCoroutine);

            Canvas[] canvases = GetComponentsInChildren<Canvas>();

            foreach (Canvas c in canvases)
            {
                //Remove children (because of tweens)
                foreach (Transform t in c.transform)
                {
                    Destroy(t.gameObject);
                }

                // Destroy instanciated pager
                Destroy(c);
            }
        }

        /// <summary>
        /// On update.
        /// </summary>
        private void Update()
        {
            // Gère le défilement du texte pour les synopsis des episodes

            if (Media.Type == Renvetec.Api.Common.MediaType.TvShow)
            {
                // Episode line scrolls left at 100 units per second when wider than its container;
                // after fully leaving the left edge it jumps to the right edge, so width 600 in a
                // 400 container restarts at x 400 once x passes -600.
                float width = 0;
                width = Episode.GetComponent<RectTransform>().rect.width;
                if (width > EpisodeContainer.rect.width)
                {
                    Episode.GetComponent<RectTransform>().anchoredPosition = new Vector2(Episode.GetComponent<RectTransform>().anchoredPosition.x - 100 * Time.deltaTime, 0);
                    if (Episode.GetComponent<RectTransform>().anchoredPosition.x < -width)
                    {
                        Episode.GetComponent<RectTransform>().anchoredPosition = new Vector2(EpisodeContainer.rect.width, 0);
                    }
                }
            }

            // Without a title container the title stays still.
            if (TitleContainer == null)
            {
                return;
            }

            float titleWidth = Title.GetComponent<RectTransform>().rect.width;
            // Same scrolling rule as the episode line, applied to the title and its container.
            if (titleWidth > TitleContainer.rect.width)
            {
                Title.GetComponent<RectTransform>().anchoredPosition = new Vector2(Title.GetComponent<RectTransform>().anchoredPosition.x - 100 * Time.deltaTime, 0);
                if (Title.GetComponent<RectTransform>().anchoredPosition.x < -titleWidth)
                {
                    Title.GetComponent<RectTransform>().anchoredPosition = new Vector2(TitleContainer.rect.width, 0);
                }
            }
        }
    }
}
