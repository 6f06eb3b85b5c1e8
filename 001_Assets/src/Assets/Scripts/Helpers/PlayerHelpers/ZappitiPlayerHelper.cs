/*
 * Launches media on an Android player through a firmware bridge and reports how each launch went.
 * PlayNatif checks the path and may analyse the media through AnalyseMediaCoroutine to switch the
 * TV output system. It then picks a launch route (direct play, a Blu-ray menu check through
 * CheckBlurayOptionAndLaunchMedia, or mounting a large ISO) and waits while
 * StartVideoService.UnityIsPaused stays set, before restoring the TV system and calling back.
 * Music becomes a playlist built by CreatePlaylist and pushed to the firmware in batches by
 * PreparePlaylistCoroutine. VideoPlaylist writes two text files that the firmware reads.
 */
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Services.StartVideo;
using System.Collections;
using System.Collections.Generic;
using System;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.ScreenHelpers;
using Assets.Scripts.Models.Popups;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Assets.Scripts.Business.Youtube.YoutubeExtractor;
using System.Linq;
using System.IO;
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers;
using Assets.Scripts.Components.Popups;
using Renvetec.Api.Common.Youtube;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using ErrorCode = Assets.Scripts.API.ErrorCode;
using Media = Renvetec.Api.Common.Media;
using TechnicalInfo = Renvetec.Api.Common.TechnicalInfo;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers.ToolTips;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public class ZappitiPlayerHelper : AbstractPlayerHelper
    {
        /// <summary>
        /// Hands the URL to the Android bridge so that the device's default app opens it.
        /// </summary>
        public override void OpenWithDefaultSystemApplication(string url)
        {
            var androidBridge = new AndroidBridge();
            androidBridge.GotoUrlWithDefaultAndroidApp(url);
        }

        /// <summary>
        /// Coroutine that runs the whole native launch. playNatifReturn receives a result whose
        /// IsVideoStarted is true only when the firmware reported ErrorCode.None. In the editor
        /// branch, and when the popup fails to load, it ends without calling back. mediaId defaults
        /// to the empty Guid and is only used for server technical-info calls.
        /// </summary>
        public override IEnumerator PlayNatif(string contextualMediaPath, string uiMediaPath, Action<PlayNatifResult> playNatifReturn, Guid mediaId = new Guid())
        {
            PlayNatifResult result = new PlayNatifResult{ IsVideoStarted = false, IsVideoStartedWithMenuBluRay = false };
            // Normalize() with no argument applies Unicode form C, so composed and decomposed
            // accents in the same path give the same string before the existence checks.
            contextualMediaPath = contextualMediaPath.Normalize();
            if (ApplicationHelper.IsRunningInEditor)
            {
                // In the editor the path, wrapped in quotes, goes to the desktop shell to open,
                // and the firmware path is skipped entirely.
                System.Diagnostics.Process.Start("\"" + contextualMediaPath + "\"");
                yield break;
            }

            ErrorCode playError = ErrorCode.Failed;
            string source = "local";
            new AndroidBridge();
            var firmwareBridge = new RenvetecPluginFirmwareBridge();

            // URLs skip the existence check; a missing local path is reported and returned as not
            // started, before any TV system or pause state is touched.
            if (!IsUrl(contextualMediaPath) && !Exist(contextualMediaPath))
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", uiMediaPath ?? contextualMediaPath), NotificationType.Error);

                if (playNatifReturn != null)
                {
                    playNatifReturn(result);
                }
                yield break;
            }

            // Read once and reused at the end, so the TV system is restored only when direct
            // output was enabled at launch time.
            var directOutputEnabled = DirectOutputHelper.IsEnabled();
            // Stays null unless analysis succeeds and a system matches; a null value disables the
            // Apply choice and the SetTVSystem call.
            int? bestSystem = null;

            if (directOutputEnabled && firmwareBridge.IsPlayerDirectOutputAvailable())
            {
                //Retrieve technical infos for tvsystem
                TechnicalInfo technicalInfo = null;
                string technicalResults = string.Empty;
                // Starts at 0 (apply). Only a popup selection changes it, so a popup closed
                // without a selection also applies bestSystem when there is one.
                int choice = 0;

                // Waits for server or local analysis; the callback may leave technicalInfo null,
                // which is handled just below.
                yield return AnalyseMediaCoroutine(contextualMediaPath, (k) =>
                {
                    technicalInfo = k;
                }, mediaId);

                // Without technical info only the failure text is built and bestSystem stays null.
                if (technicalInfo == null)
                {
                    technicalResults = "Failed to retrieve technical infos :(";
                }
                else
                {
                    // Long-running analyses are sent to the server with the media id, and the
                    // launch waits for that upload before going on.
                    if(technicalInfo.TechnicalInfoType == TechnicalInfoTypeEnum.LongTime) {
                        SetTechnicalInfoResult setTechnicalInfoResult = null;

                        yield return RootController.Instance.StartCoroutine(RenvetecClient.SetTechnicalInfo(mediaId, technicalInfo, (r) =>
                        {
                            setTechnicalInfoResult = r;
                        }));
                    }

                    technicalResults = "Technical infos";

                    technicalResults += "\nDefinition : " + technicalInfo.VideoDefinition;
                    technicalResults += "\nFramerate : " + technicalInfo.VideoFramerate;
                    technicalResults += "\nWidth : " + technicalInfo.Width;

                    int videoWidth;

                    // An unparsable width or height becomes 0 and is passed on to GetBestSystem as
                    // it is.
                    if (!Int32.TryParse(technicalInfo.Width, out videoWidth))
                    {
                        videoWidth = 0;
                    }

                    int videoHeight;

                    if (!Int32.TryParse(technicalInfo.Height, out videoHeight))
                    {
                        videoHeight = 0;
                    }

                    float videoFramerate;

                    // Parsed with en-GB formatting, so a dot is the decimal separator whatever the
                    // device culture is.
                    if (!float.TryParse(technicalInfo.VideoFramerate, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"), out videoFramerate))
                    {
                        videoFramerate = 0.0f;
                    }

                    // The framerate is truncated by the cast: width "3840", framerate "23.976" and
                    // height "2160" give GetBestSystem(3840, 23, 2160); note the argument order
                    // width, framerate, height.
                    bestSystem = DirectOutputHelper.GetBestSystem(videoWidth, (int) videoFramerate, videoHeight);

                    technicalResults += "\nBest system found => ";

                    if (!bestSystem.HasValue)
                    {
                        technicalResults += "Error while getting best system :(";
                    }
                    else 
                    {
                        // Reverse lookup: finds the first AvailableSystems entry whose value
                        // equals bestSystem and shows its key as the name.
                        technicalResults += $"Name : {DirectOutputHelper.AvailableSystems.Where(k => k.Value == bestSystem).First().Key}, Associated TVSystem : {bestSystem}";
                    }
                }

                if (DirectOutputHelper.VerboseMode)
                {
                    //Let user select tvsystem or continue without
                    SimpleFlexibleQuestionPopupComponent confirmPop = null;
                    // The question popup is parented to the current application's canvas.
                    yield return Prefabs.Instance.InstanciateAssetBundleView<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/SimpleFlexibleQuestionPopup", RootController.Instance.CurrentApplication.Canvas, (k) => { confirmPop = k; });

                    if (confirmPop == null)
                    {
                        yield break;
                    }

                    var answerList = new List<SimpleFlexibleAnswerModel>();

                    // Apply is offered only when both the analysis and the system lookup
                    // succeeded; Launch and Cancel are always offered.
                    if (technicalInfo != null && bestSystem != null)
                    {
                        answerList.Add(new SimpleFlexibleAnswerModel
                        {
                            OnSelected = () =>
                            {
                                choice = 0;
                            },
                            AnswerValue = "Apply resolution and launch"
                        });
                    }

                    answerList.Add(new SimpleFlexibleAnswerModel
                    {
                        OnSelected = () =>
                        {
                            choice = 1;
                        },
                        AnswerValue = "Launch without setting resolution"
                    });

                    answerList.Add(new SimpleFlexibleAnswerModel
                    {
                        OnSelected = () =>
                        {
                            choice = 2;
                        },
                        AnswerValue = "Cancel"
                    });

                    confirmPop.Init(answerList.ToArray(), "Direct Output : Mediainfo Results", technicalResults, null);

                    // Blocks the launch until the user closes the popup; the selected answer sets
                    // choice through its OnSelected callback.
                    yield return confirmPop.WaitForClose();
                }
                else
                {
                    //slient mode automatically apply changes
                    choice = 0;
                }

                //0 = Apply
                //1 = Launch without setting resolution
                //2 = Cancel

                if (choice == 0)
                {
                    // Switches the output before the player starts, so the video opens at the
                    // matched resolution and rate.
                    if (bestSystem != null) 
                    {
                        DirectOutputHelper.SetTVSystem(bestSystem.Value);
                    }
                }
                else if (choice == 2) 
                {
                    // Cancel returns before UnityIsPaused is set or any TV system is changed, so
                    // nothing needs to be restored here.
                    if (playNatifReturn != null) {
                        playNatifReturn(result);
                    }
                    yield break;
                }
            }

            // The repeat setting is read once here and passed to every firmware launch route
            // below.
            var loop = RenvetecBusiness.Instance.Configuration.RepeatVideo;

            // RootController clears this flag when the application comes back from the player
            // (OnApplicationPause(false)); the wait loop below depends on it.
            StartVideoService.UnityIsPaused = true;
            // Published for the length of playback; it is cleared on every path that gets past
            // this point.
            StartVideoService.UiMediaPath = uiMediaPath;

            ExternalSubtitles.CleanVideoSubtitle(contextualMediaPath);

            // Blu-ray menu support chooses between the URL, folder and file routes; without it
            // every path goes straight to PlayVideo.
            if (firmwareBridge.IsPlayerBlurayMenuAvailable())
            {
                if (IsUrl(contextualMediaPath))
                    playError = firmwareBridge.PlayVideo(contextualMediaPath, loop, source);
                else if ((File.GetAttributes(contextualMediaPath) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    switch (RenvetecBusiness.Instance.GetStructureType(contextualMediaPath))
                    {
                        // A folder without a recognised disc structure launches nothing, so
                        // playError stays Failed and the Failed branch below reports it.
                        case ZappitiExplorer.StructureType.None:
                            //Handled after
                            break;
                        case ZappitiExplorer.StructureType.DVD:
                            playError = firmwareBridge.PlayVideo(contextualMediaPath, loop, source);
                            break;
                        case ZappitiExplorer.StructureType.BDMV:
                            // A BDMV folder is already browsable, so the menu check is asked not
                            // to mount it.
                            yield return CheckBlurayOptionAndLaunchMedia(contextualMediaPath, source, false, loop, (k) =>
                            {
                                playError = k.ErrorCode;
                                result.IsVideoStartedWithMenuBluRay = k.LauchWithMenu;
                            });
                            break;
                    }
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(contextualMediaPath);
                    // The size is in GiB: a 25 GiB ".iso" goes to the menu check with mounting,
                    // while a 4 GiB ISO or any other file plays directly.
                    double fileSizeGO = fileInfo.Length / 1024.0 / 1024.0 / 1024.0;
                    if (fileSizeGO > 9.0 && fileInfo.Extension.ToLowerInvariant().Contains("iso"))
                    {
                        yield return CheckBlurayOptionAndLaunchMedia(contextualMediaPath, source, true, loop, (k) =>
                        {
                            playError = k.ErrorCode;
                            result.IsVideoStartedWithMenuBluRay = k.LauchWithMenu;
                        });
                    }
                    else
                    {
                        playError = firmwareBridge.PlayVideo(contextualMediaPath, loop, source);
                    }
                }
            }
            else
            {
                // Without menu support URLs, folders and files all use the same direct launch.
                playError = firmwareBridge.PlayVideo(contextualMediaPath, loop, source);
            }


            // On a cancelled launch nothing plays: UnityIsPaused is cleared here, and the TV
            // system is restored.
            if (playError == ErrorCode.OperationCanceled)
            {
                StartVideoService.UnityIsPaused = false;
                if (directOutputEnabled)
                {
                    DirectOutputHelper.SetTVSystemBack();
                }
                StartVideoService.UiMediaPath = null;
                result.IsVideoStarted = false;
                if (playNatifReturn != null)
                {
                    playNatifReturn(result);
                }
                yield break;
            }
            else if (playError == ErrorCode.Failed)
            {
                // Nothing started, so no return from a player clears UnityIsPaused.
                StartVideoService.UnityIsPaused = false;
                // The pause flag was cleared above, so the wait loop below exits at once and the
                // TV system is still restored.
                NotifierHelper.Show(String.Format(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia"), uiMediaPath ?? contextualMediaPath), NotificationType.Error);
            }

            // Yields one frame at a time until the flag is cleared from outside, so the rest of
            // the method runs only after the player hands back control.
            while (StartVideoService.UnityIsPaused)
            {   
                yield return null;
            }

            // Restore config tvsystem
            if (directOutputEnabled) {
                // Runs after success and after failure alike, undoing any SetTVSystem applied
                // before the launch.
                DirectOutputHelper.SetTVSystemBack();
            }

            StartVideoService.UiMediaPath = null;

            if (playNatifReturn != null)
            {
                // Only ErrorCode.None counts as started; any other code reports IsVideoStarted
                // false.
                switch (playError)
                {
                    case ErrorCode.None:
                        result.IsVideoStarted = true;
                        playNatifReturn(result);
                        yield break;
                    case ErrorCode.Failed:
                    case ErrorCode.OperationCanceled:
                        result.IsVideoStarted = false;
                        playNatifReturn(result);
                        yield break;
                    default:
                        result.IsVideoStarted = false;
                        playNatifReturn(result);
                        break;
                }
            }
        }

        /// <summary>
        /// Retrieves the media's technical info from the server, or analyses the media locally when none is available.
        /// Used with DirectOutputHelper to try and adapt screen to media encoding before PlayNatif starts the video
        /// </summary>
        public IEnumerator AnalyseMediaCoroutine(string contextualMediaPath, Action<TechnicalInfo> onResult = null, Guid mediaId = new Guid())
        {
            if (string.IsNullOrEmpty(contextualMediaPath))
            {
                yield break;
            }

            TechnicalInfo technical = null;
            var mediaInfoHelper = FactoryMediaInfoHelper.Create();
            RenvetecPluginFirmwareBridge firmware = new RenvetecPluginFirmwareBridge();

            // When the firmware can analyse media and the path is an ISO, the image is mounted and
            // its disk folder is analysed instead of the image file.
            if (firmware.IsPlayerMediaInfoAvailable() && contextualMediaPath.EndsWith(".iso", StringComparison.OrdinalIgnoreCase))
            {
                firmware.MountIso(contextualMediaPath);
                contextualMediaPath = RenvetecPluginFirmwareBridge.MountRoot + "disk/";
            }

            GetTrueMediaInfoResult trueMediaInfoResult = null;
            // Waits for the server lookup by media id; r is captured as the server returned it.
            yield return RootController.Instance.StartCoroutine(RenvetecClient.GetTrueMediaInfo(mediaId, (r) =>
            {
                trueMediaInfoResult = r;
            }));

            if (trueMediaInfoResult != null 
                && trueMediaInfoResult.ErrorCode == Renvetec.Api.Common.ErrorCode.None
                && trueMediaInfoResult.TechnicalInfo != null)
            {
                 technical = trueMediaInfoResult.TechnicalInfo;
            }
            else
            {
                // Local analysis runs on a background thread so the frame loop keeps running, with
                // the culture taken from the last culture stored in the configuration.
                var thread = new ThreadedMethod(() =>
                {
                    var cultureInfo = new System.Globalization.CultureInfo(RenvetecBusiness.Instance.Configuration.LastCultureUsed);

                    // A folder, such as a disc structure or the mounted ISO, is analysed with a
                    // size of 0; a file passes its byte length.
                    if (Directory.Exists(contextualMediaPath))
                    {
                        technical = AnalyseHelper.GetInfo(contextualMediaPath, 0, cultureInfo, mediaInfoHelper);
                    }
                    else
                    {
                        var fileInfo = new FileInfo(contextualMediaPath);
                        technical = AnalyseHelper.GetInfo(contextualMediaPath, fileInfo.Length, cultureInfo, mediaInfoHelper);
                    }
                });

                // technical is read only after the thread ends, because the lambda writes it on
                // that thread.
                yield return thread.WaitThreadOver();
            }

            // onResult is called whichever route was taken, with whatever value technical holds at
            // this point.
            if (onResult != null)
            {
                onResult(technical);
            }
        }

        /// <summary>
        /// Chooses between a Blu-ray menu launch and a plain launch from the
        /// BluRayMenuLaunchBehaviour setting string compared with the enum names. All outcomes
        /// share one result object. If the popup cannot be loaded it ends without calling
        /// onSuccess, so the caller's playError stays Failed. mount is passed to the firmware for
        /// ISO images.
        /// </summary>
        private static IEnumerator CheckBlurayOptionAndLaunchMedia(string contextualMediaPath, string source, bool mount, bool repeat, Action<CheckBlurayOptionAndLaunchMediaResult> onSuccess)
        {
            CheckBlurayOptionAndLaunchMediaResult result = new CheckBlurayOptionAndLaunchMediaResult
            {
                ErrorCode = ErrorCode.Failed,
                LauchWithMenu = false
            };
            new AndroidBridge();
            var firmwareBridge = new RenvetecPluginFirmwareBridge();

            // Enable launches the menu at once. The firmware is only called when onSuccess is
            // non-null, so without a callback nothing launches.
            if (RenvetecBusiness.Instance.Settings.BluRayMenuLaunchBehaviour == BluRayLaunchMenuBehaviourEnum.Enable.ToString())
            {
                result.LauchWithMenu = true;
                if (onSuccess != null)
                {
                    result.ErrorCode = firmwareBridge.LaunchBlurayMenu(contextualMediaPath, mount);
                    onSuccess(result);
                }
            }

            // A setting never chosen is Undefined: the user is asked.
            if (string.IsNullOrEmpty(RenvetecBusiness.Instance.Settings.BluRayMenuLaunchBehaviour) || RenvetecBusiness.Instance.Settings.BluRayMenuLaunchBehaviour == BluRayLaunchMenuBehaviourEnum.Undefined.ToString())
            {
                SimpleConfirmPopup confirmPop = null;
                yield return RootController.Instance.StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleConfirmPopup>("ContextualViews/PopupWindows/SimpleConfirmBox", RenvetecController.Instance.Canvas.gameObject, res => confirmPop = res));
                if (confirmPop == null)
                    yield break;

                confirmPop.Title.text = LocalizationComponent.TranslateText("BluRayMenuLaunch.Title");
                confirmPop.Disclaimer.text = LocalizationComponent.TranslateText("BluRayMenuLaunch.Disclaimer");
                // Each answer fills the shared result and calls onSuccess from the popup's
                // callback: Yes launches the menu, No plays without it, Cancel reports
                // OperationCanceled.
                confirmPop.OnYes = () =>
                {
                    result.LauchWithMenu = true;
                    if (onSuccess != null)
                    {
                        result.ErrorCode = firmwareBridge.LaunchBlurayMenu(contextualMediaPath, mount);
                        onSuccess(result);
                    }
                };

                confirmPop.OnNo = () =>
                {
                    if (onSuccess != null)
                    {
                        result.LauchWithMenu = false;
                        result.ErrorCode = firmwareBridge.PlayVideo(contextualMediaPath, repeat, source);
                        onSuccess(result);
                    }
                };

                confirmPop.OnCancel = () =>
                {
                    if (onSuccess != null)
                    {
                        result.LauchWithMenu = false;
                        result.ErrorCode = ErrorCode.OperationCanceled;
                        onSuccess(result);
                    }
                };

                confirmPop.Refresh();

                // Keeps this coroutine, and so PlayNatif, waiting until the popup closes and one
                // of the callbacks has run.
                yield return RootController.Instance.StartCoroutine(confirmPop.WaitForClose());

            }
            else if (RenvetecBusiness.Instance.Settings.BluRayMenuLaunchBehaviour == BluRayLaunchMenuBehaviourEnum.Disable.ToString())
            {

                // Disable plays the disc without its menu, again only when a callback is given.
                if (onSuccess != null)
                {
                    result.LauchWithMenu = false;
                    result.ErrorCode = firmwareBridge.PlayVideo(contextualMediaPath, repeat, source);
                    onSuccess(result);
                }

            }
        }
        
        /// <summary>
        /// Shows the firmware Blu-ray menu popup the first time only, and marks the tooltip
        /// sequence done once the popup is gone.
        /// </summary>
        public IEnumerator ShowInfoBluRayMenuIfFirmwareIsNotUpToDate()
        {
            if (RenvetecBusiness.Instance.Configuration.IsSequenceDone(TooltipSequences.NewBluRayMenu.ToString()))
            {
                yield break;
            }

            GameObject canvas = RenvetecController.Instance.Canvas.gameObject;

            GameObject FirmwareBlurayMenuPopup = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("ContextualViews/PopupWindows/FirmwareBlurayMenuPopup"), canvas.transform);

            // A destroyed Unity object compares equal to null, so this waits until the popup
            // removes itself.
            yield return new WaitUntil(() => FirmwareBlurayMenuPopup == null);

            // Marked done only after the popup closes, so leaving the app while it is shown means
            // it appears again next time.
            RenvetecBusiness.Instance.Configuration.UpdateSequenceState(TooltipSequences.NewBluRayMenu.ToString(), true);
        }

        /// <summary>
        /// Resolves the current Unity activity and the Java bridge class, then calls their static
        /// Streaming method with the URL; if either cannot be resolved the error is logged and
        /// nothing plays. media is not used.
        /// </summary>
        public override IEnumerator PlayStream(string streamUrl, Media media)
        {
            AndroidJavaObject currentActivity;
            AndroidJavaClass PlayerPluginClass;
            try
            {
                AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                PlayerPluginClass = new AndroidJavaClass("com.elvenix.zmc4k.pluginandroid.Bridge");
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                yield break; ;
            }

            PlayerPluginClass.CallStatic("Streaming", currentActivity, streamUrl);
            yield break;
        }

        public override IEnumerator PlayTrailer(YoutubeTrailerResult[] youtubeTrailers, Action<bool> trailerStarted)
        {
            if (youtubeTrailers == null)
            {
                yield break;
            }

            string videoResultUrl = null;
            // The extractor must be initialised before GetDownloadUrl is called on the worker
            // thread.
            yield return YoutubeExtractorHelper.Init();

            var thread = new ThreadedMethod(() =>
            {
                // Only the first trailer is used; its key becomes a YouTube watch URL resolved
                // into a playable URL.
                var downloadedTrailer = youtubeTrailers.First();
                videoResultUrl = YoutubeExtractorHelper.GetDownloadUrl(string.Format("https://www.youtube.com/watch?v={0}", downloadedTrailer.Key));

            });

            var threadEnumerator = thread.WaitThreadOver();

            // Steps the thread's wait enumerator once per frame until it finishes, yielding null
            // each time instead of its own values.
            while (threadEnumerator.MoveNext())
            {
                yield return null;
            }

            // An empty or blank URL ends the coroutine without calling trailerStarted.
            if (System.String.IsNullOrWhiteSpace(videoResultUrl))
            {
                yield break;
            }

            var firmware = new RenvetecPluginFirmwareBridge();

            try
            {
                Debug.Log("PlayTrailer : " + videoResultUrl);
                string source = "Network";
                // Trailers never repeat and are tagged as network sources; trailerStarted receives
                // true once PlayVideo returns without throwing.
                firmware.PlayVideo(videoResultUrl, false, source);

                if (trailerStarted != null)
                {
                    trailerStarted(true);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// The answer comes from FourCC.IsSupported for this path.
        /// </summary>
        public override bool NeedsFourCC(string contextualPath)
        {
            return FourCC.IsSupported(contextualPath);
        }

        #region Video playlist

        /// <summary>
        /// Returns true for a null or empty playlist. With no current video the first entry is
        /// used. Both playlist files are deleted and rewritten, so append mode always starts from
        /// an empty file.
        /// </summary>
        public override bool VideoPlaylist(string[] playlist, string currentVideo)
        {

            if (playlist == null || playlist.Count() == 0)
                return true;

            bool result;
            var playlistPath = Application.persistentDataPath + "/ZappitiExplorerPlaylist.txt";
            var playlistTitlePath = Application.persistentDataPath + "/ZappitiExplorerPlaylist_title.txt";
            string source = "local";

            if (String.IsNullOrEmpty(currentVideo))
            {
                currentVideo = playlist[0];
            }

            var firmware = new RenvetecPluginFirmwareBridge();
            try
            {
                // Only the current video is checked for existence; other entries are written as
                // they are.
                if (!IsUrl(currentVideo) && !Exist(currentVideo))
                {
                    NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", currentVideo), NotificationType.Error);
                    return false;
                }

                if (File.Exists(playlistPath))
                    File.Delete(playlistPath);

                using (System.IO.StreamWriter f = new System.IO.StreamWriter(playlistPath, true))
                {
                    foreach (string element in playlist)
                        f.Write("file://" + Uri.EscapeDataString(element) + "\r\n");
                }

                if (File.Exists(playlistTitlePath))
                    File.Delete(playlistTitlePath);


                using (System.IO.StreamWriter f = new System.IO.StreamWriter(playlistTitlePath, true))
                {
                    foreach (string element in playlist)
                        f.Write(element.Split('/').Last() + "\r\n");
                }
                var repeat = RenvetecBusiness.Instance.Configuration.RepeatVideo;
                // The firmware reads both files and starts at currentVideo; the index passed is
                // always 0.
                result = firmware.VideoPlaylist(playlistPath, playlistTitlePath, currentVideo, 0, repeat, source);
            }
            catch (Exception exception)
            {
                // The exception message is shown as it is, braces and all.
                NotifierHelper.Show(exception.Message, NotificationType.Error);
                result = false;
            }

            // The generic play error is shown for any failure, including one already reported
            // through the exception message.
            if (!result)
            {
                NotifierHelper.Show(String.Format(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia"), currentVideo ?? string.Empty), NotificationType.Error);
            }
            return result;
        }

        /// <summary>
        /// Returns true as soon as the playlist is built and the loading coroutine has started;
        /// whether playback then succeeds is not reported.
        /// </summary>
        public override bool OpenMusicFile(string contextualMediaPath, string uiMediaPath, bool subFolderIncluded = false,
            bool forcePlaylist = false)
        {
            var firmware = new RenvetecPluginFirmwareBridge();

            // Music repeat is switched off and shuffle follows the configuration before every
            // launch.
            firmware.SetRepeatMusicMode(false);

            firmware.SetShuffleMode(RenvetecBusiness.Instance.Configuration.ShuffleMusicMode);
            try
            {
                if (!IsUrl(contextualMediaPath) && !Exist(contextualMediaPath))
                {
                    NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", uiMediaPath ?? contextualMediaPath), NotificationType.Error);
                    return false;
                }

                int position;

                // position is the index of the chosen file within the filtered music list.
                var playlist = this.CreatePlaylist(contextualMediaPath, out position, subFolderIncluded, forcePlaylist);

                RootController.Instance.StartCoroutine(PreparePlaylistCoroutine(playlist, position));
            }
            catch (Exception exception)
            {
                NotifierHelper.Show(String.Format(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia"), uiMediaPath ?? contextualMediaPath ?? string.Empty), NotificationType.Error);
                return false;
            }

            return true;
        }

        private IEnumerator PreparePlaylistCoroutine(string[] playlist, int position)
        {
            var firmware = new RenvetecPluginFirmwareBridge();
            // Music already playing is stopped before the new tracks are added.
            firmware.StopMusic();

            var maxElement = playlist.Length;
            const int limitToTake = 200;
            // Batches of 200 tracks: 450 tracks give Ceiling(450/200) = 3 batches of 200, 200 and
            // 50, one per frame. An empty playlist gives 0 batches and launches at position 0.
            var max = (int)Math.Ceiling(maxElement / (decimal)limitToTake);
            var alreadyTaken = 0;
            var indice = 0;

            while (indice < max)
            {
                firmware.AddTracksToPlaylist(playlist.Skip(alreadyTaken).Take(limitToTake).ToArray());
                indice++;
                alreadyTaken += limitToTake;
                yield return null;
            }

            firmware.LaunchPlaylist(position);
        }

        /// <summary>
        /// Builds the playlist from the file's folder, or from filepath itself when it is a folder;
        /// position then stays 0, since no file equals a folder path.
        /// </summary>
        private string[] CreatePlaylist(string filepath, out int position, bool subFolderIncluded = false,
            bool forcePlaylist = false)
        {
            position = 0;
            var toAdd = 0;
            var list = new List<string>();
            var folderPath = Directory.Exists(filepath) ? filepath : Path.GetDirectoryName(filepath);

            string[] files;

            try
            {
                // Without the playlist option or forcePlaylist, the list holds only the chosen
                // file.
                if (RenvetecBusiness.Instance.Configuration.PlaylistMusic || forcePlaylist)
                {
                    files = subFolderIncluded
                        ? Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories)
                        : Directory.GetFiles(folderPath);
                }
                else
                {
                    files = new[] { filepath };
                }



                // Natural sort order puts "track2" before "track10" before filtering.
                files = NaturalComparer.Sort(files);



                for (int i = 0; i < files.Length; i += 1)
                {
                    string f = files[i];
                    // Non-music files are dropped and position counts only kept files: for a.jpg,
                    // 01.mp3 and 02.mp3 with 02.mp3 chosen, position is 1.
                    if (ScanConst.IsMusicFile(Path.GetExtension(f)))
                    {
                        if (f == filepath)
                            position = toAdd;
                        list.Add(f);
                        toAdd++;
                    }
                }

                files = list.ToArray();
            }
            catch (Exception e)
            {
                // Any failure goes on to OpenMusicFile, which reports it and returns false.
                throw;
            }

            return files;
        }
        #endregion

        #region InfoPlayer

        public override string GetLastVideoBookmarkValues()
        {
            var firmware = new RenvetecPluginFirmwareBridge();
            // Asks the firmware for the bookmark stored for the mount path of the last video
            // played.
            return firmware.GetBookmark(LastVideoPlayedInfo.VideoMountPath);
        }

        protected override IEnumerator GetYoutubeVideoUrl(string youtubevideoId, Action<string> onResult)
        {
            string url = null;
            // Only the URL argument of the extractor's callback is kept; onResult receives null if
            // it never sets one.
            yield return RootController.Instance.StartCoroutine(GetYoutubeExtractedLaunchUrl(youtubevideoId, (k, e) => { url = k; }));
            if (onResult != null)
            {
                onResult(url);
            }
        }

        #endregion


        public override void SetIsPlaying(bool isPlaying)
        {
            var firmware = new RenvetecPluginFirmwareBridge();
            // Passes the playing state on to the firmware.
            firmware.SetIsPlaying(isPlaying);
        }
    }
}
