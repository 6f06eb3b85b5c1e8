/*
 * Shows a slide through a cutout shader. InitComponent must run first: it fetches the
 * RectTransform, AspectRatioFitter and Image, and gives the Image its own material with _Cutoff at
 * 1. SetPicture then loads the sprite's texture and a cut texture into that material. Show and
 * Hide move _Cutoff toward 0 or 1 a little each frame, setting SlideState when they start and when
 * they finish.
 */
namespace Assets.Scripts.Components.Slideshow
{
    using Business;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    internal class SlideCutOffComponent : AbstractSlideComponent
    {
        // Methods
        public void Start()
        {
        }

        public void Update()
        {
        }

        public override void InitComponent()
        {
            // Anchors from 0 to 1 with a centred pivot make the slide stretch over its whole
            // parent.
            this.SlideRectTransform = base.gameObject.GetComponent<RectTransform>();
            this.SlideRectTransform.anchorMin = new Vector2(0f, 0f);
            this.SlideRectTransform.anchorMax = new Vector2(1f, 1f);
            this.SlideRectTransform.pivot = new Vector2(0.5f, 0.5f);

            this.SlideAspectRatioFitter = base.gameObject.GetComponent<AspectRatioFitter>();
            this.SlideAspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;

            this.SlidePicture = base.gameObject.GetComponent<Image>();
            this.SlidePicture.preserveAspect = true;
            // A new material for each slide keeps each slide's _Cutoff separate; a _Cutoff of 1 is
            // the end that Hide stops at.
            this.SlidePicture.material = new Material(Shader.Find("Custom/CutoutRenvetec"));
            this.SlidePicture.material.SetFloat("_Cutoff", 1f);
            this.SlidePicture.color = Color.white;
        }

        public override void SetPicture(Sprite sprite)
        {
            if (sprite == null)
            {
                this.SlidePicture.sprite = null;
                return;
            }

            // Width over height, so a 1920x1080 texture gives about 1.78, which the fitter uses to
            // cover the parent without stretching the picture.
            this.SlideAspectRatioFitter.aspectRatio = sprite.texture.width/(float) sprite.texture.height;
            this.SlidePicture.sprite = sprite;

            this.SlidePicture.material.SetColor("_Color", new Color(1f, 1f, 1f, 0f));
            this.SlidePicture.material.mainTexture = sprite.texture;
            this.SlidePicture.material.SetTexture("_CutTex", (Texture) Resources.Load("Slideshow/W2B6"));
        }

        public override IEnumerator Show()
        {
            this.SlideState = SlideStateEnum.FadeIn;
            // At 0.5 per second, a full sweep from 1 to 0 takes about two seconds; Math.Max stops
            // the value at exactly 0 so the loop condition ends it.
            while (this.SlidePicture.material.GetFloat("_Cutoff") > 0)
            {
                var newValue = this.SlidePicture.material.GetFloat("_Cutoff") - 0.5f*Time.deltaTime;
                this.SlidePicture.material.SetFloat("_Cutoff", Math.Max(newValue, 0f));
                yield return null;
            }
            this.SlideState = SlideStateEnum.Visible;
        }

        public override IEnumerator Hide()
        {
            this.SlideState = SlideStateEnum.FadeOut;
            while (this.SlidePicture.material.GetFloat("_Cutoff") < 1)
            {
                var newValue = this.SlidePicture.material.GetFloat("_Cutoff") + 0.5f*Time.deltaTime;
                this.SlidePicture.material.SetFloat("_Cutoff", Math.Min(newValue, 1f));
                yield return null;
            }
            this.SlideState = SlideStateEnum.Hidden;
        }
    }
}
