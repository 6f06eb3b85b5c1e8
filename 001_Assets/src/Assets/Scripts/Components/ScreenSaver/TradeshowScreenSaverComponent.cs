/*
 * Shows a slideshow of the sprites loaded from the Resources folder "TradeshowBackgrounds". The
 * cycle is: FadeIn, then after TimeAlive seconds FadeOut, whose tween completion calls SwapImage,
 * which after 0.5 s calls FadeIn again. One shared TweenCanvasAlpha drives every fade on a
 * CanvasGroup that starts at 0. Kill runs the "Close" tween, and DestroyMe marks the saver Killed
 * and destroys it. OnDestroy unloads the loaded sprites.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.ScreenSaver
{

    public class TradeshowScreenSaverComponent : MonoBehaviour, IScreenSaverComponent
    {
        public Image Image;

        private Sprite[] images;

        private int currImage = 0;

        private TweenCanvasAlpha _fadeTween;

        public int TimeAlive;

        private CanvasGroup _canvasgroup;

        public ScreenSaverState State { get; private set; }

        private void Start()
        {
            images = Resources.LoadAll<Sprite>("TradeshowBackgrounds");
            _canvasgroup = Image.gameObject.AddComponent<CanvasGroup>();
            _canvasgroup.alpha = 0;
            _fadeTween = Image.gameObject.AddComponent<TweenCanvasAlpha>();
            _fadeTween.AlphaCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            _fadeTween.Duration = .75f;
            _fadeTween.Method = TweenMethod.Manual;
            SwapImage();
            this.RunTween("Open");
            FadeIn();
        }

        private void Update()
        {

        }

        public void FadeOut()
        {
            // Each fade starts from the current alpha, so it continues smoothly from a partly
            // faded state.
            _fadeTween.FromAlpha = _canvasgroup.alpha;
            _fadeTween.ToAlpha = 0;
            // A fresh UnityEvent is created each time, so SwapImage is never registered twice.
            // FadeIn sets this to null, so a fade-in completes without swapping.
            _fadeTween.OnCompleted = new UnityEngine.Events.UnityEvent();
            _fadeTween.OnCompleted.AddListener(SwapImage);
            _fadeTween.DoRun();
        }

        public void FadeIn()
        {
            Image.enabled = true;
            _fadeTween.FromAlpha = _canvasgroup.alpha;
            _fadeTween.ToAlpha = 1;
            _fadeTween.OnCompleted = null;
            _fadeTween.DoRun();
            // Schedules FadeOut TimeAlive seconds after the fade-in starts.
            InvokeRepeating("FadeOut", TimeAlive, 0f);
        }

        private void SwapImage()
        {
            // The image is hidden and its alpha reset before the sprite changes, so the new
            // picture appears only through FadeIn.
            Image.enabled = false;
            Image.sprite = images[currImage];
            _canvasgroup.alpha = 0;
            currImage++;
            // The index wraps around: with 3 sprites it shows 0, 1, 2, 0.
            if (currImage >= images.Length)
            {
                currImage = 0;
            }
            InvokeRepeating("FadeIn", .5f, 0f);

        }

        void OnDestroy()
        {
            foreach (var item in images)
            {
                Resources.UnloadAsset(item);
            }
        }

        public void Kill()
        {
            State = ScreenSaverState.Killing;
            this.RunTween("Close");
        }

        public void DestroyMe()
        {
            // Killed is set before destruction, so WaitKillOver stops waiting.
            State = ScreenSaverState.Killed;
            Destroy(this.gameObject);
        }
    }
}
