/*
 * Slide that fades through the Image alpha. InitComponent sets up the stretched layout, the fitter
 * and the Image, and SetPicture sizes the fitter to the sprite. Show and Hide step the alpha by
 * half a unit per second each frame, so a full fade lasts about two seconds.
 */
using System.Collections;
using Assets.Scripts.Business;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Slideshow
{
    public class SlideshowSequentialFadeComponent : AbstractSlideComponent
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
            if (sprite == null)
            {
                this.SlidePicture.sprite = null;
                return;
            }

            // Width over height, so a 1080x1920 portrait gives 0.5625.
            this.SlideAspectRatioFitter.aspectRatio = sprite.texture.width/(float) sprite.texture.height;
            this.SlidePicture.sprite = sprite;
        }

        public override IEnumerator Show()
        {
            this.SlideState = SlideStateEnum.FadeIn;
            while (this.SlidePicture.color.a < 1f)
            {
                this.SlidePicture.color = new Color(1f, 1f, 1f, this.SlidePicture.color.a + Time.deltaTime*0.5f);
                yield return null;
            }
            // The last step can overshoot, for example 0.99 plus 0.02 gives 1.01, so alpha is set
            // to exactly 1 before the state becomes Visible.
            this.SlidePicture.color = new Color(1f, 1f, 1f, 1f);
            this.SlideState = SlideStateEnum.Visible;
        }

        public override IEnumerator Hide()
        {
            this.SlideState = SlideStateEnum.FadeOut;
            while (this.SlidePicture.color.a > 0)
            {
                this.SlidePicture.color = new Color(1f, 1f, 1f, this.SlidePicture.color.a - Time.deltaTime*0.5f);
                yield return null;
            }
            // The same clamp applies on the way down: a final step can land below 0, so alpha is
            // pinned to 0.
            this.SlidePicture.color = new Color(1f, 1f, 1f, 0f);
            this.SlideState = SlideStateEnum.Hidden;
        }
    }
}
