/*
 * Drives the full-screen update view. StartUpdateDownload starts the intro fades, fills the title
 * and version texts, and launches two coroutines: one fetches and renders the changelog, the other
 * downloads the installer on a worker thread. The worker thread writes _progress and _progressMax
 * through WebRequestHelper callbacks, and Update reads them each frame to move the slider and the
 * percentage text. When the data arrives, _done is set, which stops Update and enables InstallNow.
 * InstallNow fades the view out, writes the bytes to disk and calls UpdateHelper.Install, and
 * regaining focus afterwards quits the application.
 */
namespace Assets.Scripts.Components.Update
{
    using Assets.Scripts.Business;
    using Assets.Scripts.Controllers;
    using Assets.Scripts.Helpers;
    using Assets.Scripts.Helpers.ScreenHelpers;
    using Assets.Scripts.Helpers.UpdateHelpers;
    using JsonFx.Json;
    using System;
    using System.Collections;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Renvetec.Api.Common.Results;
    using UnityEngine;
    using UnityEngine.UI;

    public class UpdaterViewComponent : MonoBehaviour
    {
        #region FIELDS

        /// <summary>
        /// Control that receives navigation focus once the changelog has been rendered.
        /// </summary>
        [SerializeField]
        private GameObject _selectableOnReady;

        [SerializeField]
        private AnimationCurve _curveBlink;

        [SerializeField]
        private AnimationCurve _curveDotSlider;

        [SerializeField]
        private AnimationCurve _curveDots;

        [SerializeField]
        private Text _title;

        [SerializeField]
        private Text _versions;

        [SerializeField]
        private Transform[] _dots;

        /// <summary>
        /// Faded in one after another at start, and the visible ones faded out the same way before
        /// install, 0.1 s apart.
        /// </summary>
        [SerializeField]
        private CanvasGroup[] _canvasGroups;

        [SerializeField]
        private Slider _downloadProgressSlider;

        [SerializeField]
        private Slider _dotSlider;

        [SerializeField]
        private Text _downloadProgressText;

        [SerializeField]
        private GameObject _pleaseWaitChangelog;

        /// <summary>
        /// Parent under which every changelog line is instantiated, in display order.
        /// </summary>
        [SerializeField]
        private Transform _changelogContent;

        [SerializeField]
        private CanvasGroup _logosAreaVcsGroup;

        [SerializeField]
        private CanvasGroup _downloadAreaCvsGroup;

        [SerializeField]
        private CanvasGroup _installInfoCvsGroup;

        /// <summary>
        /// Bytes received and total bytes. The download thread's callbacks write them and Update
        /// reads them on the main thread; both stay 0 until OnStart reports a total.
        /// </summary>
        private float _progress;
        private float _progressMax;
        /// <summary>
        /// Set once the download is complete. After that, Update stops touching the progress UI and
        /// InstallNow starts accepting calls.
        /// </summary>
        private bool _done = false;
        private string _targetVersion;
        /// <summary>
        /// Where the installer is written, built from the helper's update location and package
        /// name.
        /// </summary>
        private string _installerPath;
        /// <summary>
        /// The whole installer is held in memory from the download until InstallNow writes it. It
        /// stays null when the download produced no data.
        /// </summary>
        private byte[] _downloadData;
        /// <summary>
        /// Set just before UpdateHelper.Install, so OnApplicationFocus quits only after an install
        /// was launched.
        /// </summary>
        private bool _installStarted;

        private UpdateHelper _updateHelper;

        #endregion

        #region METHODS

        private void SetMainTitle()
        {
            // The localized title is a format string whose {0} receives a fixed label.
            this._title.text = string.Format(LocalizationComponent.TranslateText("UpdaterView.Title"), "Media Center");
        }

        private void SetVersions()
        {
            // {0} is the running version from UnityVersion.Version and {1} the target version, so
            // _targetVersion must already be set.
            this._versions.text = string.Format(LocalizationComponent.TranslateText("UpdaterView.Versions"), UnityVersion.Version, this._targetVersion);
        }

        private IEnumerator RetrieveChangelog()
        {
            var application = string.Empty;

            // Only two application names, compared case-insensitively, map to a changelog key. Any
            // other name shows the empty-changelog message and ends the coroutine.
            if (this._updateHelper.Application.ToLowerInvariant() == "zappiti")
            {
                application = "video";
            }
            else if (this._updateHelper.Application.ToLowerInvariant() == "zappitiexplorer")
            {
                application = "explorer";
            }
            else
            {
                this._pleaseWaitChangelog.GetComponent<Text>().text = LocalizationComponent.TranslateText("Messages.ChangelogEmpty");
                yield break;
            }

            // Any culture other than fr-FR falls back to en-US, which also selects the English
            // section headings later.
            var culture = RenvetecBusiness.Instance.Configuration.LastCultureUsed == "fr-FR" ? "fr-FR" : "en-US";
            var version = this._targetVersion.Substring(0, this._targetVersion.LastIndexOf("."));

            string url = $"http://updates.example/Changelog?application={application}&culture={culture}&version={version}";

            byte[] payload = null;

            var webRequest = new WebRequestHelper();
            // Fetched on a thread, so a slow changelog server does not freeze the view.
            var waiter = new ThreadedMethod(() => payload = webRequest.GetData(url)).WaitThreadOver();
            // WaitThreadOver is stepped once per frame until the thread ends. After that, payload
            // holds the response or is still null.
            while (waiter.MoveNext())
            {
                yield return null;
            }

            // When nothing came back, the placeholder is left unchanged and no lines are added.
            if (payload != null)
            {
                var responseString = Encoding.UTF8.GetString(payload);

                // The placeholder is shown before parsing. ParseAndGenerateLinesFromData hides it
                // on success, and it stays visible when the response text is empty.
                this._pleaseWaitChangelog.SetActive(true);

                if (!string.IsNullOrEmpty(responseString))
                {
                    this.ParseAndGenerateLinesFromData(responseString, culture);
                }
            }
        }

        /// <summary>
        /// Adds a blank changelog line, used as a spacer between sections.
        /// </summary>
        private void EmptyLine()
        {
            var go = Instantiate(
                (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                this._changelogContent);

            go.GetComponent<ChangelogEntryTextComponent>().Prepare(string.Empty);
        }

        /// <summary>
        /// Each non-blank section adds, in order, a heading, a blank line, one line per
        /// '\n'-separated entry and another blank line, while the title adds itself plus one blank
        /// line. For example, Features "A\nB" adds five lines. Headings are in French only for
        /// fr-FR.
        /// </summary>
        private void ParseAndGenerateLinesFromData(string data, string culture)
        {
            try
            {
                var result = JsonReader.Deserialize<ChangelogModel>(data);

                // A null result leaves the placeholder visible and does not move navigation focus.
                if (result == null)
                {
                    return;
                }

                if (!string.IsNullOrWhiteSpace(result.Title))
                {
                    var go = Instantiate(
                        (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                        this._changelogContent);

                    go.GetComponent<ChangelogEntryTextComponent>().Prepare(result.Title);

                    this.EmptyLine();
                }

                if (!string.IsNullOrWhiteSpace(result.Features))
                {
                    var go = Instantiate(
                        (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                        this._changelogContent);

                    go.GetComponent<ChangelogEntryTextComponent>().Prepare(culture == "fr-FR" ? "Nouveautés" : "Features");

                    this.EmptyLine();

                    foreach (var entry in result.Features.Split('\n'))
                    {
                        var go2 = Instantiate(
                            (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                            this._changelogContent);

                        go2.GetComponent<ChangelogEntryTextComponent>().Prepare(entry);
                    }

                    this.EmptyLine();
                }

                if (!string.IsNullOrWhiteSpace(result.Improvements))
                {
                    var go = Instantiate(
                        (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                        this._changelogContent);

                    go.GetComponent<ChangelogEntryTextComponent>().Prepare(culture == "fr-FR" ? "Améliorations" : "Improvements");

                    this.EmptyLine();

                    foreach (var entry in result.Improvements.Split('\n'))
                    {
                        var go2 = Instantiate(
                            (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                            this._changelogContent);

                        go2.GetComponent<ChangelogEntryTextComponent>().Prepare(entry);
                    }

                    this.EmptyLine();
                }

                if (!string.IsNullOrWhiteSpace(result.Fixes))
                {
                    var go = Instantiate(
                        (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                        this._changelogContent);

                    go.GetComponent<ChangelogEntryTextComponent>().Prepare(culture == "fr-FR" ? "Corrections" : "Fixes");

                    this.EmptyLine();

                    foreach (var entry in result.Fixes.Split('\n'))
                    {
                        var go2 = Instantiate(
                            (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                            this._changelogContent);

                        go2.GetComponent<ChangelogEntryTextComponent>().Prepare(entry);
                    }

                    this.EmptyLine();
                }

                if (!string.IsNullOrWhiteSpace(result.Various))
                {
                    var go = Instantiate(
                        (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                        this._changelogContent);

                    go.GetComponent<ChangelogEntryTextComponent>().Prepare(culture == "fr-FR" ? "Divers" : "Miscellanous");

                    this.EmptyLine();

                    foreach (var entry in result.Various.Split('\n'))
                    {
                        var go2 = Instantiate(
                            (GameObject)Resources.Load("ContextualViews/PopupWindows/ChangelogEntry"),
                            this._changelogContent);

                        go2.GetComponent<ChangelogEntryTextComponent>().Prepare(entry);
                    }

                    this.EmptyLine();
                }

                this._pleaseWaitChangelog.SetActive(false);
            }
            catch (Exception)
            {
                // Any failure while deserializing or instantiating replaces the placeholder text
                // with the empty-changelog message and skips the navigation change below.
                this._pleaseWaitChangelog.GetComponent<Text>().text = LocalizationComponent.TranslateText("Messages.ChangelogEmpty");
                return;
            }

            // Focus moves to _selectableOnReady only after all lines were built without error.
            NavigationController.Instance.SetCurentlyActive(this.GetComponent<NavigationHelpers.ViewComponent>(), this._selectableOnReady);
        }

        private void Update()
        {
            // Once complete, the download-complete text set in DownloadIsCompleteCoroutine is no
            // longer overwritten.
            if (this._done)
            {
                return;
            }

            // Until OnStart reports a positive total, the progress text stays blank and the slider
            // does not move.
            if (float.IsNaN(this._progress) || float.IsNaN(this._progressMax) || this._progressMax <= 0)
            {
                this._downloadProgressText.text = "";
                return;
            }

            // Eases the slider toward the real ratio instead of jumping. Each frame it covers
            // Time.deltaTime * 8 of the remaining gap, about 0.13 at 60 frames per second.
            this._downloadProgressSlider.normalizedValue = Mathf.Lerp(this._downloadProgressSlider.normalizedValue,
                                                                        this._progress / this._progressMax,
                                                                        Time.deltaTime * 8);

            var text = LocalizationComponent.TranslateText("UpdaterView.DownloadProgress");

            // Removes the space in "{0: N1" so that string.Format applies the N1 format, which
            // shows one decimal place.
            text = text.Replace("{0: N1", "{0:N1");

            // The percentage follows the eased slider value, not the raw ratio; a slider value of
            // 0.5 formats as 50.0.
            this._downloadProgressText.text = string.Format(text, this._downloadProgressSlider.normalizedValue * 100f);
        }

        private IEnumerator StartDownloadCoroutine()
        {
            // The installer path is fixed before downloading so that InstallNowCoroutine knows
            // where to write.
            var directoryUpdate = this._updateHelper.GetUpdateLocation();
            var packageName = this._updateHelper.GetPackageName(new VersionInfo() { Version = this._targetVersion });
            this._installerPath = Path.Combine(directoryUpdate, packageName);

            // Waits one second of real time, unaffected by Time.timeScale, before the request
            // starts.
            yield return new WaitForSecondsRealtime(1f);

            var url = $"http://updates.example/Version/Download?application={this._updateHelper.Application}&platform={PlatformHelper.Platform}&version={this._targetVersion}";

            WebRequestHelper webRequest = null;

            // The request and its callbacks run on the worker thread. The callbacks only store
            // numbers, which Update reads later.
            var method = new ThreadedMethod(() =>
                                                {
                                                    webRequest = new WebRequestHelper();
                                                    webRequest.OnStart += (l) =>
                                                    {
                                                        this._progressMax = l;
                                                    };
                                                    webRequest.OnProgress += (l) =>
                                                    {
                                                        this._progress = l;
                                                    };
                                                    this._downloadData = webRequest.GetData(url);
                                                })
            {
                OnAbort = () =>
                {
                    // Abort can run before the thread has created the request, so the request may
                    // still be null here.
                    if (webRequest != null)
                    {
                        webRequest.Abort();
                    }
                }
            };

            var waiter = method.WaitThreadOver();
            // Polled once per frame until the thread finishes.
            while (waiter.MoveNext())
            {
                yield return null;
            }

            // A failed or aborted download gives no data: it is not reported complete.
            if (this._downloadData == null)
            {
                NotifierHelper.Show("Messages.ActionFailed", NotificationType.Error);
                yield break;
            }

            // Creates the installer directory now so that File.WriteAllBytes in
            // InstallNowCoroutine has a folder to write into.
            if (!Directory.Exists(Path.GetDirectoryName(this._installerPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this._installerPath));
            }

            this.DownloadIsComplete();
        }

        private void DownloadIsComplete()
        {
            this.StartCoroutine(this.DownloadIsCompleteCoroutine());
        }

        /// <summary>
        /// One second after the data arrives, the complete text is shown and _done is set. Half a
        /// second later, the install panel becomes interactable and fades in over 0.5 s while the
        /// logos and download area fade out; OnFinish sets the final alphas.
        /// </summary>
        private IEnumerator DownloadIsCompleteCoroutine()
        {
            yield return new WaitForSecondsRealtime(1f);
            this._done = true;
            this._downloadProgressText.text = LocalizationComponent.TranslateText("UpdaterView.DownloadComplete");

            yield return new WaitForSecondsRealtime(0.5f);

            this._installInfoCvsGroup.interactable = true;

            var anim = this.gameObject.AddComponent<Anim>();
            anim.Duration = 0.5f;
            anim.OnProgress += (p) =>
            {
                this._installInfoCvsGroup.alpha = p;
                this._logosAreaVcsGroup.alpha = this._downloadAreaCvsGroup.alpha = 1f - p;
            };
            anim.OnFinish += () =>
            {
                this._installInfoCvsGroup.alpha = 1.0f;
                this._logosAreaVcsGroup.alpha = this._downloadAreaCvsGroup.alpha = 0.0f;
            };
        }

        public void InstallNow()
        {
            // An early press, before the download has completed, has no effect.
            if (!this._done)
            {
                return;
            }

            this.StartCoroutine(this.InstallNowCoroutine());
        }

        /// <summary>
        /// Fades out the install panel and every still-visible canvas group, 0.1 s apart. It then
        /// waits one real second so the fades can play before the installer is written and handed
        /// to UpdateHelper.Install.
        /// </summary>
        private IEnumerator InstallNowCoroutine()
        {
            var anim = this.gameObject.AddComponent<Anim>();
            anim.Duration = 0.5f;
            anim.OnProgress += (p) =>
            {
                this._installInfoCvsGroup.alpha = (1.0f - p);
            };
            anim.OnFinish += () =>
            {
                this._installInfoCvsGroup.alpha = 0.0f;
            };

            var delay = 0.0f;
            foreach (var group in this._canvasGroups)
            {
                // Groups already at alpha 0 are skipped and take no delay slot. Visible groups are
                // set to full alpha before fading out from it.
                if (group.alpha != 0)
                {
                    group.alpha = 1;
                    var anim2 = group.gameObject.AddComponent<Anim>();
                    anim2.Duration = 0.5f;
                    anim2.Delay = delay;
                    anim2.OnProgress += (p) =>
                    {
                        group.alpha = (1.0f - p);
                    };
                    anim2.OnFinish += () =>
                    {
                        group.alpha = 0;
                    };

                    delay += 0.1f;
                }
            }

            yield return new WaitForSecondsRealtime(1f);

            // File.WriteAllBytes replaces any file already at that path.
            File.WriteAllBytes(this._installerPath, this._downloadData);

            this._installStarted = true;
            this._updateHelper.Install(this._installerPath);
        }

        /// <summary>
        /// Every group starts invisible and fades in over 0.5 s, staggered by 0.1 s: the first at
        /// 0, the second at 0.1 s, the third at 0.2 s.
        /// </summary>
        private void StartAllAnimations()
        {
            var delay = 0f;

            foreach (var group in this._canvasGroups)
            {
                group.alpha = 0;
                var anim = group.gameObject.AddComponent<Anim>();
                anim.Duration = 0.5f;
                anim.Delay = delay;
                anim.OnProgress += (p) =>
                {
                    group.alpha = p;
                };

                delay += 0.1f;
            }
            this.DoDownloadProgressAnimation();
        }

        /// <summary>
        /// Runs in a loop while the view lives. Each pass staggers the dots from last to first by
        /// 0.1 s, and a one-second Anim drives the dot slider through _curveDotSlider at 1 - p and
        /// the progress text alpha through _curveBlink. Its OnFinish starts the next pass, adding
        /// new Anim components each time.
        /// </summary>
        private void DoDownloadProgressAnimation()
        {
            var delay = 0f;
            foreach (var dot in this._dots.Reverse())
            {
                this.AnimateDot(dot, delay);
                delay += 0.1f;
            }
            var anim = this.gameObject.AddComponent<Anim>();
            anim.Duration = 1f;
            anim.OnProgress += (p) =>
            {
                this._dotSlider.normalizedValue = this._curveDotSlider.Evaluate(1f - p);
                this._downloadProgressText.color = new Color(
                                                              this._downloadProgressText.color.r,
                                                              this._downloadProgressText.color.g,
                                                              this._downloadProgressText.color.b,
                                                              this._curveBlink.Evaluate(p)
                                                              );
            };
            anim.OnFinish += () =>
            {
                this.DoDownloadProgressAnimation();
            };
        }

        /// <summary>
        /// After the given delay, scales the dot from twice its size toward normal size as
        /// _curveDots goes from 0 to 1.
        /// </summary>
        private void AnimateDot(Transform dot, float delay)
        {
            var anim = dot.gameObject.AddComponent<Anim>();
            anim.Delay = delay;
            anim.Duration = 1f;
            anim.OnProgress += (p) =>
            {
                dot.localScale = Vector3.Lerp(Vector3.one * 2f,
                                                Vector3.one,
                                                this._curveDots.Evaluate(p));
            };
        }

        /// <summary>
        /// Entry point of the view; a null updateHelper is replaced by one from
        /// UpdateHelperFactory. The target version and helper are stored first because SetVersions,
        /// RetrieveChangelog and StartDownloadCoroutine all read them. The changelog fetch and the
        /// download then run side by side.
        /// </summary>
        public void StartUpdateDownload(VersionInfo version, UpdateHelper updateHelper)
        {
            this._targetVersion = version.Version;
            this._updateHelper = updateHelper ?? UpdateHelperFactory.Create();

            this.StartAllAnimations();
            this.SetMainTitle();
            this.SetVersions();
            this.StartCoroutine(this.RetrieveChangelog());

            this.StartCoroutine(this.StartDownloadCoroutine());
        }

        public void OnApplicationFocus(bool focus)
        {
            // The focus comes back from the installer: only once Install was pressed.
            if (focus && this._installStarted)
            {
                Application.Quit();
            }
        }

        #endregion
    }
}
