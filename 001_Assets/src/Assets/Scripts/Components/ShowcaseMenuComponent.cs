using System;
using System.Collections.Generic;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
        /// A module: a ShowcaseModuleComponent with its list of tiles.
        /// </summary>
        public GameObject ModulePrefab;

        /// <summary>
        /// On while the user reorders the modules; tiles then ignore presses.
        /// </summary>
        [SerializeField] private bool _movingModules;

        private ScrollListElementShowcaseModule _lastSelected;

        private readonly List<ScrollListElementShowcaseModule[]> _rows = new List<ScrollListElementShowcaseModule[]>();

        private void Awake()
        {
            Instance = this;
            // The menu bar's context when no tile is selected (as SearchRootComponent has it).
            MenuBarContextHolder holder = gameObject.AddComponent<MenuBarContextHolder>();
            holder.Source = this;
            holder.ContextType = MenuBarContextsEnum.MenuView;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// Adds a row of tiles, one a element; a tile opens its item when clicked. Left and right
        /// lead along the row, up and down to the row above and below.
        /// </summary>
        public ShowcaseModuleComponent AddModule(Guid id, IList<ShowcaseModuleElement> elements)
        {
            ShowcaseModuleComponent module = GUIHelper.Instanciate<ShowcaseModuleComponent>(ModulePrefab, gameObject);
            module.Id = id;
            module.Show(elements);
            ScrollListElementShowcaseModule[] row = module.GetComponentsInChildren<ScrollListElementShowcaseModule>();
            foreach (ScrollListElementShowcaseModule tile in row)
                tile.GetComponent<Button>().onClick.AddListener(tile.Select);
            if (row.Length > 0)
                _rows.Add(row);

            for (int r = 0; r < _rows.Count; r++)
            {
                for (int i = 0; i < _rows[r].Length; i++)
                {
                    _rows[r][i].GetComponent<Button>().navigation = new Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnLeft = Tile(r, i - 1),
                        selectOnRight = Tile(r, i + 1),
                        selectOnUp = r > 0 ? Tile(r - 1, Math.Min(i, _rows[r - 1].Length - 1)) : null,
                        selectOnDown = r + 1 < _rows.Count ? Tile(r + 1, Math.Min(i, _rows[r + 1].Length - 1)) : null,
                    };
                }
            }
            return module;
        }

        private Button Tile(int row, int index)
        {
            return index >= 0 && index < _rows[row].Length ? _rows[row][index].GetComponent<Button>() : null;
        }

        /// <summary>
        /// The tile the keyboard selects is the focused one of its list.
        /// </summary>
        private void Update()
        {
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            ScrollListElementShowcaseModule tile = selected != null ? selected.GetComponent<ScrollListElementShowcaseModule>() : null;
            if (tile != null && tile.ScrollListParent != null)
                tile.ScrollListParent.SelectedItem = tile;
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
