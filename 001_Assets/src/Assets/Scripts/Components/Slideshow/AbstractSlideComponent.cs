/*
 * Defines what every slide type provides: the shared slide state and UI references, a setup call,
 * a way to assign a picture, and Show and Hide as coroutines so a slide can animate over several
 * frames.
 */
namespace Assets.Scripts.Components.Slideshow
{
    using Business;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class AbstractSlideComponent : MonoBehaviour
    {
        public SlideStateEnum SlideState;

        public AspectRatioFitter SlideAspectRatioFitter;
        public Image SlidePicture;
        public RectTransform SlideRectTransform;

        public abstract void InitComponent();

        public abstract void SetPicture(Sprite sprite);

        public abstract IEnumerator Show();

        public abstract IEnumerator Hide();
    }
}
