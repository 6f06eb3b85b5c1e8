using System;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Controllers.Applications;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The showcase main menu: a featured module above rows of modules, each a list of tiles. It
    /// remembers the last tile selected, and tells the tiles when the menu fades in or out.
    /// </summary>
    public class ShowcaseMenuComponent : AbstractMenuComponent
    {
        public static ShowcaseMenuComponent Instance { get; private set; }

        public float AnimDuration = 0.2f;

        public AnimationCurve AnimCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        public event Action OnFocusIn;

        public event Action OnFocusOut;

        /// <summary>
        /// On while the user reorders the modules; tiles then ignore presses.
        /// </summary>
        [SerializeField] private bool _movingModules;

        private ScrollListElementShowcaseModule _lastSelected;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public override void FadeIn()
        {
            if (OnFocusIn != null)
                OnFocusIn();
        }

        public override void FadeOut()
        {
            if (OnFocusOut != null)
                OnFocusOut();
        }

        public override void OnFadeInCompleted()
        {
            ViewComponent view = GetComponent<ViewComponent>();
            if (view != null)
                view.FocusIn();
        }

        public bool MovingModuleMode()
        {
            return _movingModules;
        }

        public void UpdateLastShowcaseElementSelected(ScrollListElementShowcaseModule element)
        {
            _lastSelected = element;
        }

        /// <summary>
        /// The item of the last tile selected, or null.
        /// </summary>
        public Renvetec.Api.Common.Button GetCurrentSelectedModel()
        {
            return _lastSelected != null && _lastSelected.Model != null ? _lastSelected.Model.Media : null;
        }

        public void ShowMedia(Renvetec.Api.Common.Button media)
        {
            if (media == null || MovingModuleMode())
                return;

            RenvetecController.Instance.ShowMedia(media);
        }

        /// <summary>
        /// The selected tile is in the featured module.
        /// </summary>
        public bool IsFocusOnShowcase()
        {
            ShowcaseModuleComponent module = SelectedModule();
            return module != null && module.IsShowcase;
        }

        /// <summary>
        /// The selected tile is in one of the rows below the featured module.
        /// </summary>
        public bool IsFocusOnModule()
        {
            ShowcaseModuleComponent module = SelectedModule();
            return module != null && !module.IsShowcase;
        }

        public bool IsCurrentShowcaseNextModule()
        {
            ShowcaseModuleComponent module = SelectedModule();
            return module != null && module.IsShowcase && module.IsNextModule;
        }

        public bool IsCurrentModuleSelectedNotLegacy()
        {
            ShowcaseModuleComponent module = SelectedModule();
            return module != null && !module.IsLegacy;
        }

        /// <summary>
        /// The module of the last tile selected, or null.
        /// </summary>
        public ShowcaseModuleComponent SelectedModule()
        {
            if (_lastSelected == null)
                return null;

            return _lastSelected.GetComponentInParent<ShowcaseModuleComponent>();
        }
    }
}
