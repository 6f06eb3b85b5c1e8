using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Standalone;
using Assets.Scripts.Components.Stage;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models;
using Assets.Scripts.Models.MenuBar;
using Assets.Scripts.Theme;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// The default menu view: the tiles of the menu in rows (ButtonLineComponent) of ColumnCount,
    /// RowCount rows a page. The arrows move from tile to tile and on to the pages before and
    /// after; the page of the focused tile is the one shown. A tile opens its item when clicked.
    /// </summary>
    public class PageMenuComponent : MenuComponent
    {
        private const float FadeDuration = ActorButtonComponent.AnimationDuration;

        public int ColumnCount = 5;
        public int RowCount = 2;

        private readonly List<ButtonLineComponent> _lines = new List<ButtonLineComponent>();
        private readonly List<ActorButtonComponent> _actors = new List<ActorButtonComponent>();
        private GameObject _content;
        private StageComponent _stage;
        private GameObject _focused;
        private int _page = -1;

        public int PageCount
        {
            get { return Mathf.Max(1, (_actors.Count + PerPage - 1) / PerPage); }
        }

        public int CurrentPage
        {
            get { return _page; }
        }

        private int PerPage
        {
            get { return ColumnCount * RowCount; }
        }

        public override void FadeIn()
        {
            _isUnloading = false;
            if (_content == null)
            {
                StartCoroutine(InitMenu());
                return;
            }

            _content.SetActive(true);
            foreach (var actor in _actors)
                actor.FadeIn();
            OnFadeIn();
        }

        public override void FadeOut()
        {
            _isUnloading = true;
            foreach (var actor in _actors)
                actor.FadeOut();
            StartCoroutine(FadeOutCoroutine());
        }

        public override void OnFadeInCompleted()
        {
            IsReady = true;
            // Back on this menu, the tile it left keeps the focus.
            var focus = _actors.FirstOrDefault(k => k.gameObject == _focused) ?? _actors.FirstOrDefault(k => k == ActorButtonComponent.LastFocused) ?? _actors.FirstOrDefault();
            if (focus != null && View != null)
                View.SelectedElement = focus.gameObject;
            if (focus != null && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(focus.gameObject);
            ShowPage(focus == null ? 0 : _actors.IndexOf(focus) / PerPage);
        }

        public override IEnumerator ReInstanciateButtons()
        {
            if (_content != null)
                Destroy(_content);
            _content = null;
            _lines.Clear();
            _actors.Clear();
            _page = -1;
            yield return StartCoroutine(InitMenu());
        }

        public override void Reload()
        {
            base.Reload();
            if (_content != null)
                StartCoroutine(ReInstanciateButtons());
        }

        public override void SetActive(bool value)
        {
            if (_content != null)
                _content.SetActive(value);
        }

        public override void RefreshButton(Renvetec.Api.Common.Button button)
        {
            foreach (var line in _lines)
                line.SetIndex(line.LineIndex);
        }

        public override StageComponent[] GetMenuStages()
        {
            return _stage == null ? new StageComponent[0] : new[] { _stage };
        }

        /// <summary>
        /// Builds one line a row of the menu, its tiles from the theme's button prefab, then
        /// loads the posters and shows the menu.
        /// </summary>
        protected override IEnumerator InitMenu()
        {
            // The menu bar's context when no tile is selected (as SearchRootComponent has it).
            var holder = GetComponent<MenuBarContextHolder>();
            if (holder == null)
                holder = gameObject.AddComponent<MenuBarContextHolder>();
            holder.Source = this;
            holder.ContextType = MenuBarContextsEnum.MenuView;

            _menuSettings = GetSettings();
            var margin = _menuSettings.PageMenuSettings != null && _menuSettings.PageMenuSettings.Margin != null ? _menuSettings.PageMenuSettings.Margin : new Thickness(10, 10, 10, 10);
            var layout = new ScrollLayout
            {
                ColumnNumber = ColumnCount,
                ButtonWidth = _menuSettings.ButtonWidth,
                ButtonHeight = _menuSettings.ButtonHeight,
                ButtonHorizontalMargin = margin.Left + margin.Right,
                Interligne = margin.Top + margin.Bottom,
                LeftMargin = margin.Left,
                TopMargin = margin.Top,
            };

            _content = GUIHelper.Instanciate(gameObject);
            _content.name = "Content";
            _stage = GUIHelper.Instanciate(gameObject).AddComponent<StageComponent>();
            if (_stage.ButtonAtlas == null)
                _stage.ButtonAtlas = new RenderTexture(2048, 2048, 0);
            var scrollRect = _content.AddComponent<ScrollRectComponent>();
            scrollRect.ScrollMenuParent = this;
            scrollRect.MenuSettings = _menuSettings;

            var prefab = GUIHelper.GetPrefab(ThemePrefabsLoader.GetButtonPrefab(_menuSettings.MenuCode, RenvetecBusiness.Instance.Configuration.ThemeVariation) ?? ActorButtonComponent.PrefabName);
            var lineCount = (CurrentOrdering.Count + ColumnCount - 1) / ColumnCount;
            for (var i = 0; i < lineCount; i++)
            {
                var actors = new ActorButtonComponent[ColumnCount];
                var models = new ModelButtonComponent[ColumnCount];
                var line = GUIHelper.Instanciate(_content).AddComponent<ButtonLineComponent>();
                for (var c = 0; c < ColumnCount; c++)
                {
                    actors[c] = GUIHelper.Instanciate<ActorButtonComponent>(prefab, line.gameObject);
                    // The model is drawn in the stage's atlas; it stays with its tile so that it
                    // shows and hides with it.
                    models[c] = GUIHelper.Instanciate(actors[c].gameObject).AddComponent<ModelButtonComponent>();
                }

                line.Init(i, layout, actors, models, scrollRect, _stage);
                _lines.Add(line);
                _actors.AddRange(actors.Where(k => k.IsActive));
            }

            foreach (var actor in _actors)
            {
                var each = actor;
                each.Init();
                each.EngineButton.onClick.AddListener(each.OnSelect);
            }
            SetNavigation();

            FadeIn();

            foreach (var line in _lines)
                for (var c = 0; c < line.ModelButtons.Length; c++)
                    if (line.ModelButtons[c].Button != null)
                        yield return StartCoroutine(line.LoadPoster(line.ModelButtons[c], line.ModelButtons[c].Button.Id, line.LineIndex));
        }

        private void Update()
        {
            var selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            if (selected == _focused || _isUnloading)
                return;

            _focused = selected;
            foreach (var actor in _actors)
            {
                var focused = actor.gameObject == selected;
                actor.Animator.SetBool("Highlighted", focused);
                actor.Animator.SetBool("Normal", !focused);
                if (focused)
                    ShowPage(_actors.IndexOf(actor) / PerPage);
            }
        }

        private void ShowPage(int page)
        {
            if (page == _page)
                return;

            // The lines of the other pages stay active, only unseen, so that the arrows reach
            // their tiles and their posters load.
            _page = page;
            for (var i = 0; i < _lines.Count; i++)
                (_lines[i].GetComponent<CanvasGroup>() ?? _lines[i].gameObject.AddComponent<CanvasGroup>()).alpha = i / RowCount == page ? 1f : 0f;
        }

        /// <summary>
        /// The tiles lead to their neighbours by their position on their page; a position before
        /// or after the page is a tile of the page before or after.
        /// </summary>
        private void SetNavigation()
        {
            for (var i = 0; i < _actors.Count; i++)
            {
                var page = i / PerPage;
                _actors[i].SetNavigation(i % PerPage, ColumnCount, RowCount, position =>
                {
                    var index = page * PerPage + position;
                    // Above the first row (and before the first tile) is the top bar's search field.
                    return index >= 0 && index < _actors.Count ? _actors[index].EngineButton
                        : index < 0 && StandaloneTopBarComponent.Instance != null ? StandaloneTopBarComponent.Instance.Search.SearchInput : null;
                }, _actors.Count, page);
            }
        }

        private IEnumerator FadeOutCoroutine()
        {
            yield return new WaitForSeconds(FadeDuration);
            if (!_isUnloading)
                yield break;

            // As the engine's animation events do, the end of the fade reaches only the tiles still
            // shown: a second fade-out of a hidden menu opens nothing again.
            foreach (var actor in _actors.Where(a => a.isActiveAndEnabled).ToList())
                actor.OnFadeOutCompleted();
            if (_content != null)
                _content.SetActive(false);
        }

        /// <summary>
        /// The theme's settings for the code of the menu, or a plain grid when it has none.
        /// </summary>
        private MenuSettings GetSettings()
        {
            var themeSettings = RenvetecBusiness.Instance.ThemeSettings;
            var settings = themeSettings == null || themeSettings.MenuSettings == null || Menu == null ? null
                : themeSettings.MenuSettings.FirstOrDefault(k => k.MenuCode == Menu.Code);
            return settings ?? new MenuSettings
            {
                MenuCode = Menu == null ? default(Renvetec.Api.Common.MenuCode) : Menu.Code,
                ButtonWidth = 200, ButtonHeight = 300, TextureWidth = 200, TextureHeight = 300,
                ZoomSelected = 1.1f, ZoomUnselected = 1f, ForceTitleVisible = true,
            };
        }
    }
}
