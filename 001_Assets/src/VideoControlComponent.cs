/*
 * Drives an on-screen control panel for a VideoPlayerComponent. Each frame it swaps the loading
 * indicator and the play/pause button, fades the controls out after a period without mouse
 * activity, syncs the seek slider and the time texts from the player's frames, and maps keys to
 * seeks, play/pause and close. Seeks from the slider or keys are converted to frame numbers; the
 * player's IsSeeking flag holds the slider still until the seek is done. Start hides the
 * RenvetecController's children and starts its activity coroutine, and OnDestroy undoes both.
 */
using Assets;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Layout;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using JsonFx.Json;
using TMPro;
using UnityEngine;
using Debug = Assets.Scripts.Business.Debug;
using UnityEngine.UI;

public class VideoControlComponent : MonoBehaviour
{
    public VideoPlayerComponent VideoPlayerToControl;
    public Button SettingButton;
    public Button CloseButton;
    public TextMeshProUGUI VideoTitleText;
    /// <summary>
    /// Seconds without mouse movement or a click after which visible controls fade out.
    /// </summary>
    public float AutoCloseControlsAfterSeconds = 2.5f;

    public Button SwitchPlayPauseButton;
    public Button TenSecondsRewindButton;
    public Button TenSecondsForwardButton;

    public ExtendedSliderComponent VisualSeekSlider;

    public ExtendedSliderComponent VolumeSlider;

    public TextMeshProUGUI ElapsedTimeText;
    public TextMeshProUGUI RemainingTimeText;

    public GameObject LoadingIndicator;

    public CanvasGroup InteractionLayerCanvasGroup;


    [SerializeField]
    private float _hideControlTransitionTime = 0.5f;

    [SerializeField]
    private CanvasGroup _videoControlCanvasGroup;

    [SerializeField]
    private bool _isVideoControlVisible;

    /// <summary>
    /// The time when the auto-hide countdown started. It is set to Infinity while a button is
    /// pointed at, which stops the countdown.
    /// </summary>
    [SerializeField]
    private float _controlsOpenedAt;

    [SerializeField]
    private Sprite _playSprite;

    [SerializeField]
    private Sprite _pauseSprite;

    /// <summary>
    /// The curve's value at fade progress p picks the alpha between the start value and the target
    /// value.
    /// </summary>
    [SerializeField]
    private AnimationCurve _controlFadeCruve;

    public GameObject OverLayer;


    /// <summary>
    /// The mouse position from the end of the previous frame. LateUpdate stores it after Update has
    /// compared it with the current position to detect movement.
    /// </summary>
    private Vector3 _lastMousePosition;

    Coroutine _fakeButtonPressCoroutine;

    private void Start()
    {
        // The activity coroutine is started before the null-conditional call below, so it expects
        // RenvetecController.Instance to exist here.
        _fakeButtonPressCoroutine = StartCoroutine(RenvetecController.Instance.SimulateActivityEvery30Sec());
        // The controller's children stay hidden while this panel exists, and OnDestroy shows them
        // again.
        RenvetecController.Instance?.SetActiveRenvetecControllerChildren(false);
        _controlsOpenedAt = Time.time;
        _isVideoControlVisible = true;
        Debug.IsDebugBuild = true;
        this.LoadingAnim();
        this.InitInterface();
    }

    private void OnDestroy()
    {
        // Stops the activity coroutine started in Start, then restores the controller's children.
        StopCoroutine(_fakeButtonPressCoroutine);
        RenvetecController.Instance?.SetActiveRenvetecControllerChildren(true);
    }

    private void Update()
    {
        // These run before LateUpdate, so mouse movement is measured against the previous frame's
        // position.
        UpdateControlVisibility();
        UpdateSeekSliderAndTexts();
        HandleInput();
    }

    private void LateUpdate()
    {
        _lastMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// Handles at most one key per frame, and the first match wins. Arrow keys jump a minute and V
    /// and B jump ten seconds. Each action shows the controls if they were hidden, which restarts
    /// the countdown; if they are already visible, the countdown is left as is.
    /// </summary>
    private void HandleInput()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            this.SeekByAddingSeconds(-1 * 60);
            this.SwitchControlVisibility(true);
            return;
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            this.SeekByAddingSeconds(1 * 60);
            this.SwitchControlVisibility(true);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Destroy takes effect at the end of the frame, so the following call still runs.
            this.OnClose();
            this.SwitchControlVisibility(true);
            return;
        }

        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Space))
        {
            this.SwitchBeetweenPlayAndPause();
            this.SwitchControlVisibility(true);
            return;
        }

        if (Input.GetKeyDown(KeyCode.V))
        {
            this.SeekByAddingSeconds(-10);
            this.SwitchControlVisibility(true);
            return;
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            this.SeekByAddingSeconds(10);
            this.SwitchControlVisibility(true);
            return;
        }
    }


    private void InitInterface()
    {
        // The seek is sent only when a slider drag ends, not while the slider moves.
        this.VisualSeekSlider.OnEndDrag += OnSeekSliderDrop;

        this.SettingButton.gameObject.SetActive(false);
        this.CloseButton.gameObject.SetActive(false);
        this.TenSecondsRewindButton.gameObject.SetActive(false);
        this.TenSecondsForwardButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Entry point for callers: sets the title and hands the URL to the player, which prepares and
    /// plays it asynchronously.
    /// </summary>
    public void InitVideoAndPlay(string videoName, string targetUrl)
    {
        this.VideoTitleText.text = videoName;
        this.VideoPlayerToControl.InitVideoAndPlay(targetUrl);
    }

    private void UpdateSeekSliderAndTexts()
    {
        // Nothing is updated until the player is prepared and reports frames, which keeps the
        // division below from using a zero frame count.
        if (!VideoPlayerToControl.IsPrepared)
        {
            return;
        }

        if (VideoPlayerToControl.FrameCount == 0ul)
        {
            return;
        }

        // While the user drags or a seek is pending, the slider keeps its own value so it does not
        // jump back to the old frame. For example, frame 1500 of 3000 gives 0.5.
        if (!VisualSeekSlider.IsDragged && !VideoPlayerToControl.IsSeeking)
        {
            float value = VideoPlayerToControl.CurrentFrame / (float)VideoPlayerToControl.FrameCount;
            if (float.IsNaN(value))
            {
                return;
            }
            VisualSeekSlider.value = value;
        }

        // Times come from the slider value, so during a drag they preview the target position. For
        // example, 125 s shows 02:05, and 3725 s gives 62 minutes, shown as 1:02:05.
        long elapsedTimeInSeconds = VideoPlayerToControl.GetElapsedTimeInSecondsFromSeekValue(VisualSeekSlider.value);
        if (elapsedTimeInSeconds >= 0)
        {
            long minutes = elapsedTimeInSeconds / 60;

            if (minutes < 60)
            {
                ElapsedTimeText.text = minutes.ToString("D2") + ":" + (elapsedTimeInSeconds % 60).ToString("D2");
            }
            else
            {
                this.ElapsedTimeText.text = string.Format("{0}:{1}:{2}", minutes / 60, (minutes % 60).ToString("D2"), (elapsedTimeInSeconds % 60).ToString("D2"));
            }


            // Remaining time is the whole length in seconds minus the elapsed seconds, split into
            // hours and minutes the same way.
            long remainingTimeInSeconds = (long)VideoPlayerToControl.LengthInSeconds - elapsedTimeInSeconds;
            long remainingMinutes = remainingTimeInSeconds / 60;

            if (remainingMinutes < 60)
            {
                this.RemainingTimeText.text = remainingMinutes.ToString("D2") + ":" + (remainingTimeInSeconds % 60).ToString("D2");
            }
            else
            {
                this.RemainingTimeText.text = string.Format("-{0}:{1}:{2}", remainingMinutes / 60, (remainingMinutes % 60).ToString("D2"), (remainingTimeInSeconds % 60).ToString("D2"));
            }
        }
    }
    public void SwitchBeetweenPlayAndPause()
    {
        // The sprite is chosen from the state before toggling, so a playing video gets the play
        // sprite as it is about to pause.
        SwitchPlayPauseButton.image.sprite = VideoPlayerToControl.IsPlaying ? _playSprite : _pauseSprite;
        VideoPlayerToControl.TogglePlayPause();
    }
    public void OnSeekSliderDrop()
    {
        // For example, a slider value of 0.25 on 4000 frames seeks to frame 1000.
        long wantedFrame = (long)(VisualSeekSlider.value * VideoPlayerToControl.FrameCount);
        this.VideoPlayerToControl.Seek(wantedFrame);
        Debug.Log("seek : " + wantedFrame);
    }

    public void SeekByAddingSeconds(int seconds)
    {
        // Moves by seconds times frame rate, then clamps the result to 0 through FrameCount. For
        // example, frame 100 at 25 fps minus 10 s gives -150, which is clamped to 0.
        long wantedFrame = (long)(VideoPlayerToControl.CurrentFrame + seconds * VideoPlayerToControl.FrameRate);
        wantedFrame = (long)Mathf.Clamp(wantedFrame, 0, VideoPlayerToControl.FrameCount);

        VideoPlayerToControl.Seek(wantedFrame);
    }

    private void LoadingAnim()
    {
        // Each Anim turns the indicator one full turn over one second. On finish a new Anim is
        // added, so the spin keeps repeating.
        var loadingAnim = LoadingIndicator.AddComponent<Anim>();
        loadingAnim.Duration = 1;
        loadingAnim.OnProgress += (p) =>
        {
            LoadingIndicator.transform.localEulerAngles = new Vector3(0, 0, -360 * p);
        };
        loadingAnim.OnFinish += () =>
        {
            this.LoadingAnim();
        };
    }
    /// <summary>
    /// Toggles only when the state differs, so a repeated call with the same value does nothing.
    /// </summary>
    public void SwitchControlVisibility(bool wantedState)
    {
        if (_isVideoControlVisible != wantedState)
        {
            this.SwitchControlVisibility();
        }
    }
    public void SwitchControlVisibility()
    {
        _isVideoControlVisible = !_isVideoControlVisible;
        // Hidden controls stop blocking raycasts on the interaction layer, and showing the
        // controls restarts the auto-hide countdown.
        InteractionLayerCanvasGroup.blocksRaycasts = _isVideoControlVisible;
        if (_isVideoControlVisible)
        {
            _controlsOpenedAt = Time.time;
        }

        // Any fade still running on this object is removed first, so two fades never drive the
        // alpha at once.
        var animComponent = this.gameObject.GetComponent<Anim>();
        if (animComponent != null)
        {
            GameObject.Destroy(animComponent);
        }

        var chromeAnim = this.gameObject.AddComponent<Anim>();
        float actualAlpha = _videoControlCanvasGroup.alpha;
        float wantedAlpha = _isVideoControlVisible ? 1 : 0;
        // The duration scales with the distance left. For example, an alpha of 0.4 going to 1 with
        // a 0.5 s transition lasts 0.3 s.
        chromeAnim.Duration = Mathf.Abs(wantedAlpha - _videoControlCanvasGroup.alpha) * _hideControlTransitionTime;
        chromeAnim.OnProgress += (p) =>
        {
            _videoControlCanvasGroup.alpha = Mathf.Lerp(actualAlpha, wantedAlpha, _controlFadeCruve.Evaluate(p));
        };
        chromeAnim.OnFinish += () =>
        {
            // At finish, the alpha is set exactly to 0 or 1 from the flag's current value.
            _videoControlCanvasGroup.alpha = _isVideoControlVisible ? 1 : 0;
        };
    }

    private void UpdateControlVisibility()
    {
        // The loading indicator replaces the play/pause button while the video prepares or a seek
        // is pending.
        bool isSlow = !VideoPlayerToControl.IsPrepared || VideoPlayerToControl.IsSeeking;

        LoadingIndicator.SetActive(isSlow);
        SwitchPlayPauseButton.gameObject.SetActive(!isSlow);


        // the time is reinitialized when there is mouse movement / left click, unless a button is
        // pointed at (its Infinity stays)
        if (Input.GetMouseButton(0) || (_lastMousePosition - Input.mousePosition).sqrMagnitude != 0)
        {
            _controlsOpenedAt = Mathf.Max(_controlsOpenedAt, Time.time);
        }
        else if (_isVideoControlVisible && (Time.time - _controlsOpenedAt >= AutoCloseControlsAfterSeconds))
        {
            // This fires once, because after the toggle the visibility flag is false and the
            // condition no longer holds.
            SwitchControlVisibility();
        }
    }

    public void OnMouseEnterButton()
    {
        _controlsOpenedAt = Mathf.Infinity; // Controls opened will stay visible as long as the user points a button
    }

    public void OnMouseLeaveButton()
    {
        // Restarts the countdown from the moment the pointer leaves the button.
        _controlsOpenedAt = Time.time;
    }

    public void ChangeVolume(float volumeValue)
    {
        VideoPlayerToControl.ChangeVolume(volumeValue);
    }

    public void OnClose()
    {
        // Pauses a playing video before the panel's object is destroyed.
        if (VideoPlayerToControl.IsPlaying)
        {
            VideoPlayerToControl.TogglePlayPause();
        }

        GameObject.Destroy(this.gameObject);
    }
}
