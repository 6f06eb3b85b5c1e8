/*
 * Slide with no animation. InitComponent fetches and sets up the slide's RectTransform,
 * AspectRatioFitter and Image, and SetPicture sizes the fitter to the sprite. Show and Hide set
 * the Image alpha to 1 or 0 at once, passing through the fade states within the same call.
 */
using System.Collections;
using Assets.Scripts.Business;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Slideshow
{
    public class SlideNoTransitionComponent : AbstractSlideComponent
    {
        // Methods
        public override void InitComponent()
        {
            this.SlideRectTransform = base.gameObject.GetComponent<RectTransform>();
            this.SlideRectTransform.anchorMin = new Vector2(0f, 0f);
            this.SlideRectTransform.anchorMax = new Vector2(1f, 1f);
            this.SlideRectTransform.pivot = new Vector2(0.5f, 0.5f);
            this.SlideAspectRatioFitter = base.gameObject.GetComponent<AspectRatioFitter>();
            this.SlideAspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;

            this.SlidePicture = base.gameObject.GetComponent<Image>();
            this.SlidePicture.preserveAspect = true;
        }

        public override void SetPicture(Sprite sprite)
        {
            // A null sprite clears the Image and leaves the fitter's previous aspect ratio in
            // place.
            if (sprite == null)
            {
                this.SlidePicture.sprite = null;
                return;
            }

            this.SlideAspectRatioFitter.aspectRatio = sprite.texture.width/(float) sprite.texture.height;
            this.SlidePicture.sprite = sprite;
        }

        public override IEnumerator Show()
        {
            this.SlideState = SlideStateEnum.FadeIn;
            this.SlidePicture.color = new Color(1f, 1f, 1f, 1f);
            this.SlideState = SlideStateEnum.Visible;
            // yield break ends the coroutine on its first step, so a caller waiting on it resumes
            // with the state already set to Visible (or Hidden for Hide).
            yield break;
        }

        public override IEnumerator Hide()
        {
            this.SlideState = SlideStateEnum.FadeOut;
            this.SlidePicture.color = new Color(1f, 1f, 1f, 0f);
            this.SlideState = SlideStateEnum.Hidden;
            yield break;
        }
    }
}
