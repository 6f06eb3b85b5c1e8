/*
 * Fills a five-tile results menu from the first five buttons of Menu and manages its background,
 * fades and focus. Start runs InitMenu, which links the tiles, translates the tab headers, sizes
 * the grids from the theme entry for Menu.Code, starts the background load and then binds the
 * tiles; Reload runs the same path again. Posters missing from the sprite buffer are pushed as
 * LoadPoster coroutines onto a stack that Update drains, with at most four running at once.
 * Navigation is set explicitly from which tiles are interactable, and _isUnloading ties FadeOut,
 * FadeIn and OnFadeInCompleted together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Search;
using Assets.Scripts.Components.Stage;
using Assets.Scripts.Components.UI;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

using Resources = UnityEngine.Resources;

public class SearchRootComponent : MenuComponent {

    /// <summary>
    /// Tile slots 0 to 4 in this order; _buttons keeps it, so slot i shows Menu.Buttons[i] and is
    /// linked by case i of SetNavigation.
    /// </summary>
    public ButtonComponent TitlesResults;
	public ButtonComponent TvShowsResults;
	public ButtonComponent EpisodesResults;
	public ButtonComponent ActorsResults;
	public ButtonComponent DirectorsResults;

    // The header over each kind of result, in the order of the buttons above.
    public ResultTabComponent TitlesTab;
    public ResultTabComponent TvShowsTab;
    public ResultTabComponent EpisodesTab;
    public ResultTabComponent ActorsTab;
    public ResultTabComponent DirectorsTab;

    public GridLayoutGroup RightContainer;
    public LayoutElement LeftContainer;
    public Canvas Canvas;

    /// <summary>
    /// Poster loads waiting to start. Because this is a stack, the load pushed last starts first.
    /// Each InitMenu replaces it with an empty one, which drops any loads still waiting.
    /// </summary>
    private Stack<IEnumerator> _currentDownloadsAsked;
    /// <summary>
    /// Loads started by Update and not yet finished; Update starts none while it is 4 or more, and
    /// PlayEnumerator lowers it as each one ends.
    /// </summary>
    private int _runningDownRequest;

    private List<ButtonComponent> _buttons;

    /// <summary>
    /// StartCoroutine runs InitMenu at once up to its first yield, so the download stack exists
    /// before the first Update reads it.
    /// </summary>
    private void Start()
    {
        StartCoroutine(InitMenu());
    }

    /// <summary>
    /// IsReady turns true only once the tiles are bound or Menu.Buttons is null; the exits for a
    /// null Menu or a missing theme entry fade in and leave it false.
    /// </summary>
    protected override IEnumerator InitMenu()
    {
        IsReady = false;

        MenuBarContextHolder holder = gameObject.AddComponent<MenuBarContextHolder>();
        holder.Source = this;
        holder.ContextType = MenuBarContextsEnum.MenuView;

        View = gameObject.GetComponent<ViewComponent>();

        _buttons = new List<ButtonComponent>()
        {
            TitlesResults,
            TvShowsResults,
            EpisodesResults,
            ActorsResults,
            DirectorsResults
        };

        foreach (ButtonComponent buttonComponent in _buttons)
        {
            buttonComponent.ParentMenu = this;
        }

        // tabs and kinds pair by index and must keep the same length and order; index 3, for
        // example, sets ActorsTab's header from the key Search.Actors.
        ResultTabComponent[] tabs = { TitlesTab, TvShowsTab, EpisodesTab, ActorsTab, DirectorsTab };
        string[] kinds = { "Titles", "TvShows", "Episodes", "Actors", "Directors" };
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].HeaderValue.text = LocalizationComponent.TranslateText("Search." + kinds[i]);
        }

        Canvas.worldCamera = RootController.Instance.MainCamera;

        _currentDownloadsAsked = new Stack<IEnumerator>();

        if (Menu == null)
        {
            OnFadeIn();
            yield break;
        }

        if(RenvetecBusiness.Instance.ThemeSettings != null)
        {
            // The theme entry is matched on Menu.Code. No match gives null and the error below,
            // and two entries with the same code make SingleOrDefault throw. With no ThemeSettings
            // the field keeps its earlier value.
            _menuSettings = RenvetecBusiness.Instance.ThemeSettings.MenuSettings.SingleOrDefault(k => k.MenuCode == Menu.Code);

        }

        if (_menuSettings == null)
        {
            Debug.LogError("Unable to find ThemeSetting for Menu.Code = '" + Menu.Code + "'");
            OnFadeIn();
            yield break;
        }

        // One grid cell per button; spacing is the sum of opposite margins, e.g. Left 8 and Right
        // 8 give 16 between columns.
        RightContainer.cellSize = new Vector2(
            _menuSettings.ButtonWidth,
            _menuSettings.ButtonHeight);

        RightContainer.spacing = new Vector2(
                _menuSettings.PageMenuSettings.Margin.Left + _menuSettings.PageMenuSettings.Margin.Right,
                _menuSettings.PageMenuSettings.Margin.Bottom + _menuSettings.PageMenuSettings.Margin.Top);

        // Two button heights plus one vertical spacing, so the left container is as tall as two
        // grid rows and their gap; ButtonHeight 300 with Bottom 10 and Top 10 gives 620.
        LeftContainer.minHeight = _menuSettings.ButtonHeight * 2 + _menuSettings.PageMenuSettings.Margin.Bottom + _menuSettings.PageMenuSettings.Margin.Top;
        LeftContainer.minWidth = LeftContainer.minHeight * 0.67f;
        LeftContainer.preferredHeight = _menuSettings.ButtonHeight * 2 + _menuSettings.PageMenuSettings.Margin.Bottom + _menuSettings.PageMenuSettings.Margin.Top;
        // Both widths keep a 0.67 ratio to that height, e.g. 620 gives about 415, on every reload.
        LeftContainer.preferredWidth = LeftContainer.preferredHeight * 0.67f;

        StartCoroutine(ApplyBackgroundCoroutine());


        // The empty marker is shown and the tiles keep whatever they held.
        if (Menu.Buttons == null)
        {
            IsEmpty.SetActive(true);
            IsReady = true;
            yield break;
        }

        yield return StartCoroutine(InstanciateButtonsCoroutine());

        IsReady = true;

    }

    /// <summary>
    /// Reads Menu.Buttons[0] to [4], so the list must hold at least five entries. Each tile takes
    /// its button, the theme settings and the button's text, then a poster from the sprite buffer
    /// at the theme's texture size; a miss clears the texture and queues LoadPoster. After the loop
    /// the first interactable tile is selected, FadeIn runs and the navigation is linked.
    /// </summary>
    private IEnumerator InstanciateButtonsCoroutine()
    {
        for (int i = 0; i < 5; i++)
        {

            Renvetec.Api.Common.Button buttonModel = Menu.Buttons[i];

            ButtonComponent buttonComponent = _buttons[i];
            buttonComponent.Button = buttonModel;
            buttonComponent.MenuSettings = _menuSettings;

            buttonComponent.Name = buttonModel.Text;

            if (buttonComponent.Button.Icon != null)
            {
                Sprite sprite = RenvetecController.Instance.GetSpriteFromBuffer(
                    buttonComponent.Button.Icon,
                    _menuSettings.TextureWidth,
                    _menuSettings.TextureHeight);

                buttonComponent.SetTexture(sprite);

                // The tile stays blank until Update runs the queued load and that load succeeds.
                if (sprite == null)
                    _currentDownloadsAsked.Push(LoadPoster(buttonComponent, i));
            }
            else
            {
                buttonComponent.SetTexture(null);
            }

            if (!buttonComponent.IsActive)
                buttonComponent.SetActive(true, false);


            buttonComponent.Refresh();
            // A result whose Id is Guid.Empty is shown but cannot be selected.
            buttonComponent.SetInteractable(buttonComponent.Button.Id != System.Guid.Empty);
        }
        // The focus starts on the first result that can be chosen.
        View.SelectedElement = _buttons.Where(k => k.EngineButton.interactable).Select(k => k.gameObject).FirstOrDefault() ?? View.SelectedElement;
        GetComponent<ViewComponent>().FocusIn();

        FadeIn();

        // Runs after every SetInteractable above, because the links depend on those flags.
        SetNavigation();
        yield break;
    }

    /// <summary>
    /// Gives each tile explicit links. For each direction there is a preferred neighbour and then
    /// fallbacks; the first interactable one is taken, or null, so a move that way does nothing. By
    /// these links, 1 and 2 sit side by side above 3 and 4, with 0 to the left of 1 and 3.
    /// </summary>
    private void SetNavigation()
    {
        for (int i = 0; i < 5; i++)
        {
            ButtonComponent buttonComponent = _buttons[i];
            switch (i)
            {
                case 0: //TOP/LEFT BIG
                    // Moving right from 0 tries 1, 3, 2, then 4; if only 2 and 4 can be selected,
                    // it lands on 2.
                    buttonComponent.EngineButton.navigation = new Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnUp = null,
                        selectOnDown = null,
                        selectOnLeft = null,
                        selectOnRight =  _buttons[1].EngineButton.IsInteractable() ? _buttons[1].EngineButton :
                                        (_buttons[3].EngineButton.IsInteractable() ? _buttons[3].EngineButton :
                                        (_buttons[2].EngineButton.IsInteractable() ? _buttons[2].EngineButton :
                                        (_buttons[4].EngineButton.IsInteractable() ? _buttons[4].EngineButton :
                                        null)))
                    };
                    break;
                case 1: //TOP/RIGHT
                    buttonComponent.EngineButton.navigation = new Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnUp = null,
                        selectOnDown = _buttons[3].EngineButton.IsInteractable() ? _buttons[3].EngineButton :
                                      (_buttons[4].EngineButton.IsInteractable() ? _buttons[4].EngineButton :
                                      null),
                        selectOnLeft = _buttons[0].EngineButton.IsInteractable() ? _buttons[0].EngineButton :
                                      null,
                        selectOnRight = _buttons[2].EngineButton.IsInteractable() ? _buttons[2].EngineButton :
                                       (_buttons[4].EngineButton.IsInteractable() ? _buttons[4].EngineButton :
                                       null)
                    };
                    break;
                case 2: //BOTTOM/LEFT
                    buttonComponent.EngineButton.navigation = new Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnUp = null,
                        selectOnDown =  _buttons[4].EngineButton.IsInteractable() ? _buttons[4].EngineButton :
                                       (_buttons[3].EngineButton.IsInteractable() ? _buttons[3].EngineButton :
                                       null),
                        selectOnLeft = _buttons[1].EngineButton.IsInteractable() ? _buttons[1].EngineButton :
                                      (_buttons[3].EngineButton.IsInteractable() ? _buttons[3].EngineButton :
                                      (_buttons[0].EngineButton.IsInteractable() ? _buttons[0].EngineButton :
                                      null)),
                        selectOnRight = null
                    };
                    break;
                case 3: //BOTTOM/RIGHT
                    buttonComponent.EngineButton.navigation = new Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnUp = _buttons[1].EngineButton.IsInteractable() ? _buttons[1].EngineButton :
                                    (_buttons[2].EngineButton.IsInteractable() ? _buttons[2].EngineButton :
                                    null),
                        selectOnDown = null,
                        selectOnLeft = _buttons[0].EngineButton.IsInteractable() ? _buttons[0].EngineButton :
                                      null,
                        selectOnRight = _buttons[4].EngineButton.IsInteractable() ? _buttons[4].EngineButton :
                                       (_buttons[2].EngineButton.IsInteractable() ? _buttons[2].EngineButton :
                                       null)
                    };
                    break;
                case 4: //BOTTOM/RIGHT BIG
                    buttonComponent.EngineButton.navigation = new Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnUp = _buttons[2].EngineButton.IsInteractable() ? _buttons[2].EngineButton :
                                    (_buttons[1].EngineButton.IsInteractable() ? _buttons[1].EngineButton :
                                    null),
                        selectOnDown = null,
                        selectOnLeft = _buttons[3].EngineButton.IsInteractable() ? _buttons[3].EngineButton :
                                      (_buttons[1].EngineButton.IsInteractable() ? _buttons[1].EngineButton :
                                      (_buttons[0].EngineButton.IsInteractable() ? _buttons[0].EngineButton :
                                      null)),
                        selectOnRight = null
                    };
                    break;
            }
        }
    }

    /// <summary>
    /// Fetches the poster at the theme's texture size. A result is stored in the sprite buffer
    /// under the icon and size before it is shown, so a later bind or RefreshButton finds it there.
    /// A null result leaves the tile blank.
    /// </summary>
    public IEnumerator LoadPoster(ButtonComponent buttonComponent, int id)
    {
        if (buttonComponent.Button.Icon != null)
            yield return StartCoroutine(RenvetecBusiness.Instance.GetSprite(buttonComponent.Button.Icon, PictureTypeEnum.Poster, _menuSettings.TextureWidth, _menuSettings.TextureHeight, result =>
            {
                if (result != null)
                {
                    RenvetecController.Instance.AddSpriteToBuffer(buttonComponent.Button.Icon, result, _menuSettings.TextureWidth, _menuSettings.TextureHeight);
                    buttonComponent.SetTexture(result);
                    buttonComponent.Refresh();
                }
            }));
    }

    /// <summary>
    /// Sets the overlay, then the background. A texture kept from an earlier call is reused;
    /// otherwise the image comes from the sprite buffer or is fetched at 1920×1080. The image is
    /// applied only when this is the controller's LastMenuComponent.
    /// </summary>
    public IEnumerator ApplyBackgroundCoroutine()
    {
        RenvetecController.Instance.OverlayManager.SetImage(OverlayImage != null ? OverlayImage.name : null, OverlayImage);

        // This path returns without OnFadeIn; only the loading path below calls it.
        if (BackgroundTexture != null)
        {
            if (RenvetecController.Instance.LastMenuComponent == this)
            {
                RenvetecController.Instance.BackgroundManager.SetImage(BackgroundTexture.name, BackgroundTexture);
            }
            yield break;
        }

        string background = GetBackgroundVariation(_menuSettings.Background);

        // The menu's own background, when set, wins over the theme variation.
        if (!string.IsNullOrEmpty(Menu.Background))
        {
            background = Menu.Background;
        }

        // The same 1920×1080 size is used to look up and to store, so the buffered copy matches on
        // later calls.
        Sprite sprite = RenvetecController.Instance.GetSpriteFromBuffer(background, 1920, 1080);

        if (sprite == null)
        {
            yield return StartCoroutine(RenvetecBusiness.Instance.GetSprite(background, PictureTypeEnum.Background, 1920, 1080, result => { sprite = result; }));
        }

        if (sprite != null)
        {
            RenvetecController.Instance.AddSpriteToBuffer(background, sprite, 1920, 1080);

            BackgroundTexture = sprite;

            if (RenvetecController.Instance.LastMenuComponent == this)
            {
                RenvetecController.Instance.BackgroundManager.SetImage(background, sprite);
            }
        }
        OnFadeIn();
    }

    private void Update()
    {
        // Starts at most one load per frame and none while four are running.
        if (_currentDownloadsAsked.Count > 0 && _runningDownRequest < 4)
        {
            StartCoroutine(PlayEnumerator(_currentDownloadsAsked.Pop()));
            _runningDownRequest++;

            // Checked after the pop: with 13 waiting, the pop leaves 12 and unused assets are
            // unloaded; an emptied stack (0) also triggers it.
            if (_currentDownloadsAsked.Count%12 == 0)
            {
                Resources.UnloadUnusedAssets();
            }
        }
    }

    private IEnumerator PlayEnumerator(IEnumerator methodToCoroutine)
    {
        using (new LoadingItem())
        {
            yield return StartCoroutine(methodToCoroutine);
            _runningDownRequest--;
        }
    }

    public override IEnumerator ReInstanciateButtons()
    {
        yield return StartCoroutine(InitMenu());
    }

    public override void OnFadeInCompleted()
    {
        if (RenvetecController.Instance.LastMenuComponent == this)
        {
            RootController.Instance.MainCamera.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        // Skipped when a FadeOut began before the fade-in finished.
        if (!_isUnloading)
            RenvetecController.Instance.SetActiveMenus(MenuIndex);
    }

    /// <summary>
    /// Marks the menu as unloading, fades every child tile out, and finishes them once the
    /// animation time has passed.
    /// </summary>
    public override void FadeOut()
    {
        _isUnloading = true;
        foreach (ButtonComponent button in GetComponentsInChildren<ButtonComponent>())
        {
            button.FadeOut();
        }
        StartCoroutine(FadeOutCoroutine());
    }

    // Once the tiles have faded out, the selected one opens its item.
    private IEnumerator FadeOutCoroutine()
    {
        yield return new WaitForSeconds(ActorButtonComponent.AnimationDuration);
        // A FadeIn during the wait clears _isUnloading, so the tiles are not finished for a menu
        // that came back.
        if (!_isUnloading)
            yield break;

        foreach (ButtonComponent button in GetComponentsInChildren<ButtonComponent>())
        {
            button.OnFadeOutCompleted();
        }
    }

    public override void FadeIn()
    {
        // The controller fades a menu in as soon as it is loaded, before InitMenu has read the
        // theme settings; InitMenu fades this one in once its buttons are filled.
        if (_menuSettings == null)
            return;

        StartCoroutine(ApplyBackgroundCoroutine());
        // Clearing the flag cancels a pending FadeOutCoroutine finish and lets OnFadeInCompleted
        // call SetActiveMenus.
        _isUnloading = false;
        RenvetecController.Instance.InitSort(gameObject.name, this);

        foreach (ButtonComponent button in GetComponentsInChildren<ButtonComponent>())
        {
            button.FadeIn();
        }

        RenvetecController.Instance.StageDirector.SetCurrentActiveStages(null);
    }

    public override void Reload()
    {
        StartCoroutine(ReInstanciateButtons());
    }

    public override void SetActive(bool value)
    {
        foreach (ButtonComponent button in GetComponentsInChildren<ButtonComponent>())
        {
            button.SetActive(value);
        }
    }

    /// <summary>
    /// Finds the tile whose button has the same Id and copies the new data into it. Only the first
    /// match is updated, and no match changes nothing. A changed icon is looked up in the sprite
    /// buffer and, if absent, queued for loading as in the first bind.
    /// </summary>
    public override void RefreshButton(Renvetec.Api.Common.Button button)
    {
        for (int i = 0; i < 5; i++)
        {
            ButtonComponent buttonComponent = _buttons[i];
            if (buttonComponent.Button.Id == button.Id)
            {
                bool iconHasChanged = (buttonComponent.Button.Icon != button.Icon);

                buttonComponent.Button.FillFrom(button);

                if (iconHasChanged)
                {
                    Sprite sprite = RenvetecController.Instance.GetSpriteFromBuffer(
                         buttonComponent.Button.Icon,
                         _menuSettings.TextureWidth,
                         _menuSettings.TextureHeight);

                    buttonComponent.SetTexture(sprite);

                    if (sprite == null)
                        _currentDownloadsAsked.Push(LoadPoster(buttonComponent, i));
                }

                buttonComponent.Refresh();
                return;
            }
        }
    }

    public override void OnContextualSelect(ActorButtonComponent actorButtonComponent)
    {

    }

    public override StageComponent[] GetMenuStages()
    {
        return new StageComponent[] {};
    }

    /// <summary>
    /// Fetches the menu again by Id and type with the current parental-control flag, replaces Menu
    /// and then asks for a reload.
    /// </summary>
    public override IEnumerator UpdateMenu()
    {
        MenuResult menuResult = null;
        yield return StartCoroutine(RenvetecClient.GetMenu(Menu.Id, MenuType, RenvetecBusiness.Instance.IsParentalControlActive, result => { menuResult = result; }));
        Menu = menuResult.Menu;
        AskToReloadMenu();
    }
}
