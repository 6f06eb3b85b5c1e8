/*
 * Displays one showcase item in a scroll list. Set binds a ShowcaseModuleElement: the title, a
 * placeholder, artwork taken from the sprite buffer or loaded asynchronously, and a menu-bar
 * context chosen by media type. Focused and Unfocused animate the content to 108% of its original
 * relative size and back, and the back-text height between BackTextUnfocused and BackTextFocused,
 * using ShowcaseMenuComponent's AnimDuration and AnimCurve. The whole item fades in and out on the
 * menu's OnFocusIn and OnFocusOut events, which are subscribed in Start and removed in OnDestroy.
 * Select, contextual select and hover do nothing while MovingModuleMode is true.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Components.Layout;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Renvetec.Api.Common;

namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListElementShowcaseModule : AbstractScrollListElementComponent<ShowcaseModuleElement, ShowcaseModuleComponent>, IPointerEnterHandler, IPointerExitHandler
    {
        public Transform Content;

        public Image TargetImage;

        public GameObject NoPicture;

        public Text DataText;

        public GridElement BackText;

        /// <summary>
        /// These are the y values of BackText.RelativeSize when unfocused and focused. The x value
        /// stays at 1.
        /// </summary>
        public float BackTextUnfocused = 0.3f;

        public float BackTextFocused = 0.4f;

        /// <summary>
        /// The current focus or unfocus animation. It is destroyed before a new one starts, so two
        /// scale animations never compete.
        /// </summary>
        private Anim _anim;

        private string _title;

        private ShowcaseModuleComponent _parent;

        /// <summary>
        /// The pending artwork load, kept so that rebinding can stop it.
        /// </summary>
        private Coroutine _coroutineImageLoader;

        private TouchReceiverButton _touchReceiverButton;

        private MenuBarContextHolder _context;

        /// <summary>
        /// Captured only on the first Set, while still zero. Rebinding or animating therefore never
        /// compounds the 1.08 factor.
        /// </summary>
        private Vector2 _originRelativeSize;

        private void Start()
        {
            ShowcaseMenuComponent.Instance.OnFocusIn += FadeIn;
            ShowcaseMenuComponent.Instance.OnFocusOut += FadeOut;
        }

        public override void Focused()
        {
            ShowcaseMenuComponent.Instance.UpdateLastShowcaseElementSelected(this);
            // Moving the item last among its siblings draws it on top, so the enlarged item
            // overlaps its neighbours.
            transform.SetAsLastSibling();
            DataText.gameObject.GetComponent<LongTextHelper>().AnimationActive = true;
            DataText.gameObject.GetComponent<GridElementText>().UsePercent = true;
            if (_anim != null)
                Destroy(_anim);

            _anim = gameObject.AddComponent<Anim>();
            _anim.Duration = ShowcaseMenuComponent.Instance.AnimDuration;
            _anim.OnProgress = delegate (float p)
            {
                // Example: an original size of (0.2, 0.3) grows to (0.216, 0.324) as the curve
                // reaches 1.
                Content.GetComponent<GridElement>().RelativeSize = Vector2.Lerp(_originRelativeSize, _originRelativeSize * 1.08f, ShowcaseMenuComponent.Instance.AnimCurve.Evaluate(p));
                BackText.RelativeSize = Vector2.Lerp(new Vector2(1f, BackTextUnfocused), new Vector2(1f, BackTextFocused), ShowcaseMenuComponent.Instance.AnimCurve.Evaluate(p));
            };
            _anim.OnFinish = delegate
            {
                Content.GetComponent<GridElement>().RelativeSize = _originRelativeSize * 1.08f;
                BackText.RelativeSize = new Vector2(1f, BackTextFocused);
                DataText.gameObject.GetComponent<GridElementText>().UsePercent = false;
            };
            // Moves the parent's selector to this item's index.
            _parent.Selector.SetTarget(Index);
        }

        public override void Set(ShowcaseModuleElement model, int index, ScrollListComponent<ShowcaseModuleElement, ShowcaseModuleComponent> parent)
        {
            // The parent context and view content must be set before RecalculateSize, which has to
            // run before the original size is read.
            _parent = parent.DataContext;
            Model = model;
            Index = index;
            ScrollListParent = parent;
            GetComponent<GridElement>().Parent = _parent.ViewContent;
            RecalculateSize();
            if (_originRelativeSize == Vector2.zero)
            {
                _originRelativeSize = Content.GetComponent<GridElement>().RelativeSize;
            }

            SetPosition(index);
            _title = model.Title;
            DataText.text = model.Title;
            // Resets the item to the dark placeholder, because the element may be reused for a
            // different model.
            TargetImage.sprite = null;
            TargetImage.color = new Color(0.1f, 0.1f, 0.1f, 1f);
            NoPicture.SetActive(value: true);
            PrepareImage(model);
            // Replaces any context holder left over from a previous binding.
            MenuBarContextHolder component = GetComponent<MenuBarContextHolder>();
            if (component != null)
            {
                Destroy(component);
            }

            _context = base.gameObject.AddComponent<MenuBarContextHolder>();
            _context.Source = Model.Media;
            // Media types not listed here leave ContextType at its default.
            switch (Model.Media.Type)
            {
                case ButtonType.FolderShowcaseInDirectory:
                    _context.ContextType = MenuBarContextsEnum.MovieButton;
                    break;
                case ButtonType.FolderTvEpisodeOnly:
                    _context.ContextType = MenuBarContextsEnum.TVShowEpisodeButton;
                    break;
                case ButtonType.FolderTvShowOnly:
                    _context.ContextType = MenuBarContextsEnum.TvShowButton;
                    break;
                case ButtonType.FolderTvSeasonOnly:
                    _context.ContextType = MenuBarContextsEnum.TvShowSeasonButton;
                    break;
                case ButtonType.CustomButton:
                    _context.ContextType = MenuBarContextsEnum.CustomButton;
                    break;
                case ButtonType.FolderCustomGroup:
                    _context.ContextType = MenuBarContextsEnum.CustomGroupButton;
                    break;
            }
        }

        public void RecalculateSize()
        {
            GetComponent<GridElement>().Recalculate();
            // The width follows from the height with a ratio of 1.42: a height of 200 gives a
            // width of 284.
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.y * 1.42f, GetComponent<RectTransform>().sizeDelta.y);
        }

        private void PrepareImage(ShowcaseModuleElement model)
        {
            // The same 491×307 size is used for the buffer lookup, the load and the buffer insert,
            // so cached entries match later lookups.
            Sprite spriteFromBuffer = RenvetecController.Instance.GetSpriteFromBuffer(model.Image, 491, 307);
            if (spriteFromBuffer != null)
            {
                // The previous model's load is stopped here too, or it would replace this artwork.
                if (_coroutineImageLoader != null)
                    StopCoroutine(_coroutineImageLoader);
                ShowArt(spriteFromBuffer);
                return;
            }

            if (_coroutineImageLoader != null)
            {
                StopCoroutine(_coroutineImageLoader);
            }

            // An empty image path leaves the placeholder in place.
            if (string.IsNullOrEmpty(model.Image))
                return;
            _coroutineImageLoader = StartCoroutine(global::Assets.Scripts.Business.RenvetecBusiness.Instance.GetSprite(model.Image, PictureTypeEnum.Background, 491, 307, delegate (Sprite result)
            {
                // A null result keeps the placeholder and caches nothing.
                if (result != null)
                {
                    RenvetecController.Instance.AddSpriteToBuffer(model.Image, result, 491, 307);
                    ShowArt(result);
                }
            }, false));
        }

        private void ShowArt(Sprite sprite)
        {
            NoPicture.SetActive(value: false);
            TargetImage.sprite = sprite;
            // Fades the artwork from transparent to opaque white over 0.1 s.
            Anim anim = gameObject.AddComponent<Anim>();
            anim.Duration = 0.1f;
            anim.OnProgress = delegate (float p)
            {
                TargetImage.color = new Color(1f, 1f, 1f, p);
            };
            anim.OnFinish = delegate
            {
                TargetImage.color = Color.white;
            };
        }

        /// <summary>
        /// Mirrors Focused: it shrinks from 1.08× back to the original size and lowers the back
        /// text.
        /// </summary>
        public override void Unfocused()
        {
            DataText.gameObject.GetComponent<LongTextHelper>().AnimationActive = false;
            DataText.gameObject.GetComponent<GridElementText>().UsePercent = true;

            if (_anim != null)
                Destroy(_anim);

            _anim = gameObject.AddComponent<Anim>();
            _anim.Duration = ShowcaseMenuComponent.Instance.AnimDuration;
            _anim.OnProgress = delegate (float p)
            {
                Content.GetComponent<GridElement>().RelativeSize = Vector2.Lerp(_originRelativeSize * 1.08f, _originRelativeSize, ShowcaseMenuComponent.Instance.AnimCurve.Evaluate(p));
                BackText.RelativeSize = Vector2.Lerp(new Vector2(1f, BackTextFocused), new Vector2(1f, BackTextUnfocused), ShowcaseMenuComponent.Instance.AnimCurve.Evaluate(p));
            };
            _anim.OnFinish = delegate
            {
                Content.GetComponent<GridElement>().RelativeSize = _originRelativeSize;
                BackText.RelativeSize = new Vector2(1f, BackTextUnfocused);
                DataText.gameObject.GetComponent<GridElementText>().UsePercent = false;
            };
        }

        private void FadeIn()
        {
            // Alpha is reset to 0 first, so the fade always starts from fully hidden.
            GetComponent<CanvasGroup>().alpha = 0f;
            Anim anim = gameObject.AddComponent<Anim>();
            anim.Duration = ShowcaseMenuComponent.Instance.AnimDuration;
            anim.OnProgress = delegate (float p)
            {
                GetComponent<CanvasGroup>().alpha = ShowcaseMenuComponent.Instance.AnimCurve.Evaluate(p);
            };
            anim.OnFinish = delegate
            {
                GetComponent<CanvasGroup>().alpha = 1f;
            };
        }

        private void FadeOut()
        {
            GetComponent<CanvasGroup>().alpha = 1f;
            Anim anim = gameObject.AddComponent<Anim>();
            anim.Duration = ShowcaseMenuComponent.Instance.AnimDuration;
            anim.OnProgress = delegate (float p)
            {
                // Evaluating the curve at 1 - p plays the fade-in curve in reverse.
                GetComponent<CanvasGroup>().alpha = ShowcaseMenuComponent.Instance.AnimCurve.Evaluate(1f - p);
            };
            anim.OnFinish = delegate
            {
                GetComponent<CanvasGroup>().alpha = 0f;
            };
        }

        public void Select()
        {
            if (ShowcaseMenuComponent.Instance.MovingModuleMode())
            {
                return;
            }

            // Opens this element's media and records it as the last selected showcase element.
            ShowcaseMenuComponent.Instance.ShowMedia(Model.Media);
            ShowcaseMenuComponent.Instance.UpdateLastShowcaseElementSelected(this);
        }

        private void OnContextualSelect()
        {
            if (ShowcaseMenuComponent.Instance.MovingModuleMode())
            {
                return;
            }

            ShowcaseMenuComponent.Instance.UpdateLastShowcaseElementSelected(this);
            TouchContextualAction();
        }

        public void TouchContextualAction()
        {
            if (RootController.Instance.MenuBar.IsVisible)
            {
                // If the menu bar is visible it is hidden by passing null. Otherwise it opens with
                // this element's context.
                RootController.Instance.MenuBar.Toogle(null, false);
            }
            else
            {
                RootController.Instance.MenuBar.Toogle(_context, false);
            }
        }

        private void OnDestroy()
        {
            ShowcaseMenuComponent.Instance.OnFocusIn -= FadeIn;
            ShowcaseMenuComponent.Instance.OnFocusOut -= FadeOut;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

            if (ShowcaseMenuComponent.Instance.MovingModuleMode())
            {
                return;
            }
            // Hovering makes this item the list's selected item and the EventSystem's selected
            // object.
            ScrollListParent.SelectedItem = this;

            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
