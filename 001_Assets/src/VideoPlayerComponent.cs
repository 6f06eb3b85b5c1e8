/*
 * Plays a video from a URL through a Unity VideoPlayer into a RenderTexture shown on a UI Image,
 * and exposes state and playback calls for a control panel. InitVideoAndPlay starts a coroutine
 * that creates the texture, prepares the video and then plays it. Seek sets IsSeeking, which the
 * seekCompleted event clears. A player error stops pending coroutines and shows a notification.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Helpers;
using Debug = UnityEngine.Debug;

public class VideoPlayerComponent : MonoBehaviour
{
    [SerializeField]
    private VideoPlayer _videoPlayer;

    [SerializeField]
    private Image _videoRender;


    /// <summary>
    /// Each state property falls back to false or 0 when no VideoPlayer is assigned, so callers
    /// polling before setup see an unprepared, empty video.
    /// </summary>
    public bool IsPlaying => _videoPlayer?.isPlaying ?? false;

    public bool IsPrepared => _videoPlayer?.isPrepared ?? false;

    public bool IsSeeking { get; set; }

    public float FrameRate => _videoPlayer?.frameRate ?? 0;

    public ulong FrameCount => _videoPlayer?.frameCount ?? 0;

    public long CurrentFrame => _videoPlayer?.frame ?? 0;

    public double LengthInSeconds => _videoPlayer?.length ?? 0;

    private string _url;

    private RenderTexture _renderTexture;

    private void Start()
    {
        _videoPlayer.seekCompleted += OnSeekCompleted;
        _videoPlayer.errorReceived += OnErrorReceived;
    }

    private void Update()
    {
        // The setup coroutine disables the Image, and it is re-enabled only once the player is
        // both prepared and playing.
        if (IsPlaying && IsPrepared)
        {
            _videoRender.enabled = true;
        }
    }

    /// <summary>
    /// The render texture goes with the player.
    /// </summary>
    private void OnDestroy()
    {
        if (_renderTexture != null)
        {
            Destroy(_renderTexture);
        }
    }

    public void InitVideoAndPlay(string targetUrl)
    {
        _url = targetUrl;

        StartCoroutine(InitVideoAndPlayCoroutine());
    }

    private IEnumerator InitVideoAndPlayCoroutine()
    {
        _videoRender.enabled = false;
        _videoPlayer.playOnAwake = false;

        // Sized to the current screen with a 24-bit depth buffer. The same texture is both the
        // player's target and the Image material's main texture.
        _renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
        _renderTexture.name = "GeneratedRenderTexture";

        _videoPlayer.targetTexture = _renderTexture;
        this._videoRender.material.mainTexture = _renderTexture;
        _videoPlayer.source = VideoSource.Url;
        _videoPlayer.url = _url;
        Debug.Log("Url is set to " + _videoPlayer.url);

        this.gameObject.SetActive(true);

        Debug.Log("Preparing....");
        _videoPlayer.Prepare();

        // Preparation is polled every three seconds, so playback can begin up to three seconds
        // after isPrepared turns true.
        while (!_videoPlayer.isPrepared)
        {
            yield return new WaitForSeconds(3);
            Debug.Log("Preparing...");
        }

        Debug.Log("Prepared !");
        yield return null;
        _videoPlayer.Play();
        Debug.Log("Playing !");
    }

    public void TogglePlayPause()
    {
        if (_videoPlayer.isPlaying)
        {
            _videoPlayer.Pause();
        }
        else
        {
            _videoPlayer.Play();
        }
    }

    public void Stop()
    {
        _videoPlayer.Stop();
    }

    /// <summary>
    /// IsSeeking stays true until OnSeekCompleted runs. The control panel reads it to hold the seek
    /// slider still and to show the loading indicator.
    /// </summary>
    public void Seek(long wantedFrame)
    {
        _videoPlayer.frame = wantedFrame;
        IsSeeking = true;
    }

    public long GetElapsedTimeInSecondsFromSeekValue(float seekValue)
    {
        if (!IsPrepared)
        {
            return 0;
        }

        // Maps a slider value from 0 to 1 onto seconds. For example, 0.5 of 3000 frames at 25 fps
        // gives 60. Returns 0 until the video is prepared.
        return (long)(seekValue * FrameCount / FrameRate);
    }

    public void ChangeVolume(float volumeValue)
    {
        // Sets the volume of only the first audio track, and only when the video has at least one
        // track.
        if (_videoPlayer.audioTrackCount > 0)
        {
            _videoPlayer.SetDirectAudioVolume(0, volumeValue);
        }
    }

    private void OnSeekCompleted(VideoPlayer source)
    {
        IsSeeking = false;
    }

    /// <summary>
    /// A URL or file that cannot be opened is told, and the wait for its preparation ends.
    /// </summary>
    private void OnErrorReceived(VideoPlayer source, string message)
    {
        StopAllCoroutines();
        NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", _url), NotificationType.Error);
    }
}
