/*
 * Holds the state of a two-slide slideshow. It keeps a playlist of picture names with a current
 * index, a three-slot sprite buffer for the previous, current and next pictures, and two slide
 * components that swap roles through _slideIndex. The properties work out the playlist neighbours
 * with wrap-around, and which slide is showing and which is hidden.
 */
namespace Assets.Scripts.Components.Slideshow
{
    using Assets.Scripts.Business;
    using Assets.Scripts.Components.NavigationHelpers;
    using Assets.Scripts.Controllers;
    using Assets.Scripts.Helpers;
    using Assets.Scripts.Helpers.PathHelpers;
    using System.Collections.Generic;
    using UnityEngine;
    using Renvetec.Api.Common;

    public class SlideshowComponent : MonoBehaviour
    {
        // Fields
        private bool _forward;
        private float _standByTimer;
        private readonly Sprite[] _sprites;
        private readonly AbstractSlideComponent[] _slides;
        public GameObject SlidePrefab;
        public GameObject SlideContainer;
        private NavigationHelpers.ViewComponent _viewComponent;
        private SlideshowStateEnum _slideshowState;
        private bool _isBrowsing;
        private bool _pictureReady;
        private float _timeCounter;
        private List<string> _playlist;
        private int _currentIndex;
        private int _slideIndex;

        public SlideshowComponent()
        {
            this._forward = true;
            this._sprites = new Sprite[3];
            this._slides = new AbstractSlideComponent[2];
        }

        // Properties
        private float _timer
        {
            // The interval is 5 plus the configured speed cast to int, so a speed whose int value
            // is 3 gives 8.
            get { return 5 + (int)RenvetecBusiness.Instance.Configuration.SlideshowSpeed; }
        }

        private string _nextPicture
        {
            // Wraps to the start: with 4 entries and index 3, this reads entry 0. An empty
            // playlist makes the modulo throw.
            get { return this._playlist[(this._currentIndex + 1) % this._playlist.Count]; }
        }

        private string _previousPicture
        {
            get
            {
                // Wraps to the end: index 0 with 4 entries reads entry 3.
                int index = this._currentIndex - 1;
                if (index < 0)
                {
                    index = this._playlist.Count - 1;
                }
                return this._playlist[index];
            }
        }

        private Sprite _currentSprite
        {
            // Slot 1 holds the current sprite, slot 0 the previous one and slot 2 the next one.
            get { return this._sprites[1]; }
            set { this._sprites[1] = value; }
        }

        private Sprite _previousSprite
        {
            get { return this._sprites[0]; }
            set { this._sprites[0] = value; }
        }

        private Sprite _nextSprite
        {
            get { return this._sprites[2]; }
            set { this._sprites[2] = value; }
        }

        private AbstractSlideComponent _currentSlide
        {
            get { return this._slides[this._slideIndex]; }
        }

        private AbstractSlideComponent _hiddenSlide
        {
            // With two slides, the hidden one is always the other slot: a _slideIndex of 0 gives
            // 1, and 1 gives 0.
            get { return this._slides[(this._slideIndex + 1) % this._slides.Length]; }
        }
    }
}
