/*
 * Plays a media item when this panel starts, then removes the panel. Start opens the panel's
 * animator and, for the native or remote play types, runs the matching coroutine. Native play
 * mounts the media path, records it as the last played video, may ask about FourCC, and launches
 * the player. It then waits until OnApplicationPause reports that the app has resumed, and uses
 * the player's bookmark to update the seen state and perhaps start the next episode. Remote play
 * finds or reuses a network target and reports the outcome. Both only set _closeMe; Update then
 * calls Cancel, which clears the parent's overlay flag and destroys the object.
 */
namespace Assets.Scripts.Components.Synopsis
{
    using Assets.Scripts.API;
    using Assets.Scripts.Business;
    using Assets.Scripts.Business.NetworkAnalyses;
    using Assets.Scripts.Controllers;
    using Assets.Scripts.Controllers.Applications;
    using Assets.Scripts.Components.NavigationHelpers;
    using Assets.Scripts.Components.Popups;
    using Assets.Scripts.Components.VirtualRemote;
    using Assets.Scripts.Helpers;
    using Assets.Scripts.Helpers.PathHelpers;
    using Assets.Scripts.Helpers.PlayerHelpers;
    using Assets.Scripts.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;
    using Debug = UnityEngine.Debug;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Renvetec.Api.Common;
    using Media = Renvetec.Api.Common.Media;
    using ErrorCode = Assets.Scripts.API.ErrorCode;
    using SeenState = Renvetec.Api.Common.SeenState;

    public class SynopsisPlayerMediaComponent : MonoBehaviour
    {
        // Fields
        public GameObject FootBar;
        public Text CentralText;
        /// <summary>
        /// Set by the playback coroutines when they finish; Update turns it into a Cancel on the
        /// next frame.
        /// </summary>
        private bool _closeMe;
        private int _currentPosition;
        private readonly Dictionary<string, object> _audios = new Dictionary<string, object>();
        private readonly Dictionary<string, object> _subtitles = new Dictionary<string, object>();
        private readonly Dictionary<string, object> _position = new Dictionary<string, object>();
        public SynopsisComponent Parent;
        /// <summary>
        /// True from just before the native launch until OnApplicationPause(false); PlayNative
        /// waits on it.
        /// </summary>
        private bool _unityIsPaused;
        public Popup popupAudio;
        public Popup popupSubtitle;
        public Popup popupPosition;

        public Media Media;

        private string _video;
        private string _audio;
        private string _subtitle;

        // Methods
        private IEnumerator Start()
        {
            this.CentralText.text = LocalizationComponent.TranslateText("Synopsis.PlayStarted");
            base.GetComponent<Animator>().SetTrigger("Open");
            // Other play types start nothing, so the panel stays open until CancelAction is
            // called.
            switch (RenvetecBusiness.Instance.PlayType)
            {
                case PlayType.Natif:
                case PlayType.Remote:
                    yield return base.StartCoroutine(this.PlayMovie());
                    break;
            }
            // Runs only after the playback coroutine has returned.
            this._currentPosition = 0;
        }

        private bool IsLocal()
        {
            return true;
        }

        private void Update()
        {
            // Cancel destroys the object, which also stops any coroutine still running on it.
            if (this._closeMe)
            {
                this.Cancel();
            }
        }

        // Event Handlers
        public void CancelAction()
        {
            this.Cancel();
        }

        // Other Methods
        private void PauseMovie()
        {
            switch (RenvetecBusiness.Instance.PlayType)
            {
                case PlayType.Smb:
                case PlayType.Remote:
                    break;
            }
        }

        private IEnumerator PlayMovie()
        {
           // Play types other than Natif and Remote fall through, and the coroutine ends at once.
           switch (RenvetecBusiness.Instance.PlayType)
            {
                case PlayType.Natif:
                    yield return this.StartCoroutine(this.PlayNative());
                    break;
                case PlayType.Remote:
                    yield return this.StartCoroutine(this.PlayRemote());
                    break;
            }
            
        }

        private IEnumerator PlayRemote()
        {
            // With no remote target set, the first player answering on the network becomes the
            // target (as the shares list them); with none, startVideoResult stays null and the user
            // is told no player was found.
            AbstractPlayerHelper playerHelper = PlayerHelperFactory.Create();
            // Stays null if no target is found or if the helper never invokes the callback.
            StartVideoExResult startVideoResult = null;

            if (string.IsNullOrEmpty(RenvetecRemoteControlClient.Target))
            {
                var network = new ZmcNetworkAnalyse();
                network.StartBroadcast();
                // Broadcast replies are collected for three seconds before the discovered list is
                // read.
                yield return new WaitForSeconds(3);
                var player = network.PlayerDiscovered.FirstOrDefault();
                if (player != null)
                {
                    // Storing the target means later remote plays skip discovery.
                    RenvetecRemoteControlClient.Target = new System.Net.IPAddress(player.Ip).ToString();
                }
            }

            if (!string.IsNullOrEmpty(RenvetecRemoteControlClient.Target))
            {
                yield return base.StartCoroutine(playerHelper.PlayRemote(Media.Id, Media.Path, RenvetecRemoteControlClient.Target,
                    r => startVideoResult = r));
            }

            // A result with ErrorCode.None shows no message; every outcome still closes the panel.
            if (startVideoResult == null)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("VirtualRemote.NoPlayerDetected"), NotificationType.Information);
                RenvetecController.Instance.VirtualRemote.HideOrShow(true);
            }
            else if (startVideoResult.ErrorCode == ErrorCode.Exist)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("VirtualRemote.VideoAlreadyRunning"), NotificationType.Information);
            }
            else if (startVideoResult.ErrorCode != ErrorCode.None)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("VirtualRemote.UnableToStartVideo"), NotificationType.Information);
            }
            this._closeMe = true;
        }

        private IEnumerator PlayNative()
        {
            // The finally block sets _closeMe on every exit: each yield break, the normal end, and
            // an exception thrown by any step.
            try
            {
                AbstractPlayerHelper playerHelper = PlayerHelperFactory.Create();
                AbstractPathHelper pathHelper = PathHelperFactory.Create();
                playerHelper.SetIsPlaying(false);

                // The UI form of the path goes into error messages and to PlayNatif; the mounted
                // path is the one that gets played.
                string uiMediaPath = AbstractPathHelper.GetUiPath(Media.Path);

                // Mount path
                using (MountResult mountResult = new MountResult())
                {
                    // The using block disposes the mount result on every exit from it, including
                    // the yield breaks. The callback copies the coroutine's result into it, and
                    // any code other than Mounted shows the error and stops playback.
                    yield return base.StartCoroutine(pathHelper.GetContextualMediaPathCoroutine(Media.Path, true, cmp => mountResult.CopyFrom(cmp)));
                    if (mountResult.MountErrorCode != MountErrorCode.Mounted)
                    {
                        this.DisplayErrorMessage(mountResult.MountErrorCode, uiMediaPath);
                        yield break;
                    }
                    string contextualMediaPath = mountResult.MountedPath;

                    // Save last played info
                    if (this.Parent != null)
                    {
                        LastVideoPlayedInfo.Set(mountResult.MountedPath, this.Parent.Button, Media);
                    }

                    else
                    {
                        // Without a parent, the button is looked up by media id in the last menu;
                        // if none is found, nothing is recorded.
                        var button = RenvetecController.Instance.LastMenuComponent.GetButton(Media.Id);
                        if (button != null)
                        {
                            LastVideoPlayedInfo.Set(mountResult.MountedPath, button, Media);
                        }
                    }

                    // Check if we need to call FourCC
                    if (playerHelper.NeedsFourCC(contextualMediaPath))
                    {
                        // The popup only runs while the setting is off. Its Yes and No handlers
                        // write the setting, which the check below then reads. If the popup cannot
                        // be created, playback stops.
                        if (!RenvetecBusiness.Instance.Configuration.AutoUseFourCC)
                        {
                            // Display dialog
                            SimpleConfirmPopup confirmPop = null;
                            yield return base.StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleConfirmPopup>("ContextualViews/PopupWindows/SimpleConfirmBox", RenvetecController.Instance.Canvas,
                                result => confirmPop = result));
                            if (confirmPop == null) yield break;
                            confirmPop.Title.text = LocalizationComponent.TranslateText("Synopsis.FourCCTitle");
                            confirmPop.Disclaimer.text = LocalizationComponent.TranslateText("Synopsis.FourCCDisclaimer");
                            confirmPop.OnYes = () => RenvetecBusiness.Instance.Configuration.AutoUseFourCC = true;
                            confirmPop.OnNo = () => RenvetecBusiness.Instance.Configuration.AutoUseFourCC = false;
                            confirmPop.Refresh();
                            yield return base.StartCoroutine(confirmPop.WaitForClose());
                        }

                        if (RenvetecBusiness.Instance.Configuration.AutoUseFourCC)
                        {
                            // A failed FourCC update stops playback with an error notice.
                            if (!FourCC.Update(contextualMediaPath))
                            {
                                NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.FourCCFailed"), NotificationType.Error);
                                yield break;
                            }
                        }
                    }

                    // Set before the launch, so a pause and resume that both happen during the
                    // launch clear it, and the wait loop below exits at once.
                    this._unityIsPaused = true;
                    // Taken before the launch, so the elapsed time includes the launch itself.
                    var startTime = DateTime.Now;

                    // Launch video natif
                    PlayNatifResult playNatifReturn = new PlayNatifResult { IsVideoStarted = false, IsVideoStartedWithMenuBluRay = false };
                    // The default result counts as not started if the callback never runs; a
                    // failed start clears the pause flag and closes the panel.
                    yield return base.StartCoroutine(playerHelper.PlayNatif(contextualMediaPath, uiMediaPath, r => playNatifReturn = r, Media.Id));

                    if (!playNatifReturn.IsVideoStarted)
                    {
                        this._unityIsPaused = false;
                        this._closeMe = true;
                        playerHelper.SetIsPlaying(false); 
                        yield break;
                    }

                    // Holds here, one frame at a time, until OnApplicationPause(false) clears the
                    // flag.
                    while (this._unityIsPaused)
                        yield return null;


                    this.CentralText.text = "";
                    playerHelper.SetIsPlaying(false);
                    yield return base.StartCoroutine(RootController.Instance.SimulateUserActivityOnPlayer());

                    // Gives -1 when no bookmark is available or when it cannot be parsed.
                    float percent = this.GetPercentageVideoPlay();

                    // Launches with a Blu-ray menu skip the seen-state update, but the
                    // next-episode check below still runs.
                    if (!playNatifReturn.IsVideoStartedWithMenuBluRay)
                        yield return base.StartCoroutine(this.UpdateAutoSeenState(startTime, percent));

                    // Launch next episode
                    if (RenvetecBusiness.Instance.Settings.NextEpisode && this.HasBeenFullyWatched(startTime, percent))
                        RenvetecController.Instance.LaunchNextEpisode(Media.Id);
                }
            }
            finally
            {
                this._closeMe = true;
            }
        }

        public void OnApplicationPause(bool pause)
        {
            this._unityIsPaused = pause;
        }

        private float GetPercentageVideoPlay()
        {
            AbstractPlayerHelper playerhelper = PlayerHelperFactory.Create();
            // A null helper or an empty bookmark also gives -1.
            if (playerhelper == null) return -1;
            string bookmarkValues = playerhelper.GetLastVideoBookmarkValues();
            if (string.IsNullOrEmpty(bookmarkValues)) return -1;
            try
            {
                // Bookmark values take the form 'position|duration', so '1800|3600' gives 50. A
                // missing part or a value that is not a number throws, is logged, and returns -1.
                string[] arrStrPerc = bookmarkValues.Split('|');
                int currentPosition = int.Parse(arrStrPerc[0]);
                int duration = int.Parse(arrStrPerc[1]);
                return ((float)currentPosition / duration) * 100f;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return -1;
            }
        }

        private bool HasBeenFullyWatched(DateTime startTime, float percent)
        {
            // If we cannot compute percentage we rely on a timer (> 1 minutes)
            var ellapsedTime = DateTime.Now - startTime;
            // && binds before ||. The cast truncates, so any percent above -1 and below 1 counts
            // as 0. For example, 0.5 after 2 minutes is true, 95 is true at once, and 50 is false.
            if ((int)percent == 0 && ellapsedTime.TotalMinutes >= 1 || percent > 90)
                return true;
            return false;
        }

        private IEnumerator UpdateAutoSeenState(DateTime startTime, float percent)
        {
            // Nothing is written when the automatic seen state is off or when there is no
            // internet.
            if (!RenvetecBusiness.Instance.Settings.SeenStateAuto) yield break;
            if (!RenvetecBusiness.Instance.IsInternetActive) yield break;

            // Watched to the end: seen; stopped past 10 %: started.
            if (this.HasBeenFullyWatched(startTime, percent))
            {
                yield return this.StartCoroutine(RenvetecController.Instance.ChangeSeenStateCoroutine(LastVideoPlayedInfo.VideoButton, SeenState.Seen));
            }
            else if (percent > 10)
            {
                // A percent above 10 and up to 90, for example 45, marks the video Ongoing; 10 or
                // below leaves its state unchanged.
                yield return this.StartCoroutine(RenvetecController.Instance.ChangeSeenStateCoroutine(LastVideoPlayedInfo.VideoButton, SeenState.Ongoing));
            }
        }

        private void AudioChange()
        {
            // Each choice opens the next popup only when that popup offers more than one entry:
            // audio first, then subtitles, then position. Playback starts after the last choice.
            this._audio = this.popupAudio.SelectedKey;
            if (this._subtitles.Count > 1)
            {
                this.popupSubtitle.Show(null, true);
            }
            else if (this._position.Count > 1)
            {
                this.popupPosition.Show(null, true);
            }
            else
            {
                this.StartCoroutine(this.PlayMovie());
            }
        }

        private void SubtitleChange()
        {
            this._subtitle = this.popupSubtitle.SelectedKey;
            if (this._position.Count > 1)
            {
                this.popupPosition.Show(null, true);
            }
            else
            {
                this.StartCoroutine(this.PlayMovie());
            }
        }

        private void PositionKeeped()
        {
            // A key that is not a number leaves _currentPosition at 0.
            int.TryParse(this.popupPosition.SelectedKey, out _currentPosition);
            this.StartCoroutine(this.PlayMovie());
        }

        public void Cancel()
        {
            if (this.Parent != null)
            {
                // The parent's overlay flag is cleared first; a panel without a parent skips that
                // step.
                this.Parent.IsOverlayPlayerOn = false;
            }
            PauseMovie();
            UnityEngine.Object.Destroy(this.gameObject);
        }

        private void DisplayErrorMessage(MountErrorCode mountErrorCode, string uiMediaPath)
        {
            StringBuilder errorBuilder = new StringBuilder();
            errorBuilder.AppendFormat(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia"), uiMediaPath);
            errorBuilder.AppendLine();
            // The second line is translated from a key made of 'MountErrorCode.' followed by the
            // code's name.
            errorBuilder.Append(LocalizationComponent.TranslateText("MountErrorCode." + mountErrorCode));
            NotifierHelper.Show(errorBuilder.ToString(), NotificationType.Error);
        }
    }
}
