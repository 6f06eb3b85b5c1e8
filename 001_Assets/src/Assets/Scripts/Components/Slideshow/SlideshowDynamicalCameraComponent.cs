/*
 * Holds the state of a slideshow that shows one picture at a time on its own Image, RectTransform
 * and AspectRatioFitter. It keeps a single current sprite instead of a buffer of neighbours. It
 * starts Paused and moving forward, and its properties read the playlist neighbours with
 * wrap-around.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.PathHelpers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Renvetec.Api.Common;

namespace Assets.Scripts.Components.Slideshow
{
    public class SlideshowDynamicalCameraComponent : MonoBehaviour
    {
        // Fields
        private SlideshowStateEnum _slideshowState = SlideshowStateEnum.Paused;

        private bool forward = true;
        private float _timer;
        private float _timeCounter;

        private float _timerTransition;
        private float _timerCounterTransition;

        private Vector2 val1 = Vector2.zero;
        private Vector2 val2 = Vector2.zero;

        private float _currentScaleInitial;
        private float _currentScaleFinal;

        public GameObject SlidePrefab;
        public GameObject SlideContainer;
        private ViewComponent _viewComponent;
        private Canvas _canvasParent;


        private RectTransform parent;
        private float _scaleInitial;
        private float _scaleFinal;
        private Vector2 offsetInitial;
        private Vector2 offsetFinal;
        private Vector2 PosInitial;
        private Vector2 PosFinal;
        private int ZoomDirection;

        // Properties
        private string _nextPicture
        {
            // After the last entry, the next one wraps to index 0; an empty playlist makes the
            // modulo throw.
            get { return this._playlist[(this._currentIndex + 1) % this._playlist.Count]; }
        }

        private string _previousPicture
        {
            get
            {
                // Stepping back from index 0 wraps to the last entry, for example entry 4 of a
                // 5-entry playlist.
                int index = this._currentIndex - 1;
                if (index < 0)
                {
                    index = this._playlist.Count - 1;
                }
                return this._playlist[index];
            }
        }

        private List<string> _playlist;
        private int _currentIndex;
        private Sprite _sprite;

        private Sprite _currentSprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Image SlidePicture;
        public RectTransform SlideRectTransform;
        public AspectRatioFitter SlideAspectRatioFitter;
    }
}
