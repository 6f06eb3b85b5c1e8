/*
 * Animates a menu button's scale in response to the Animator's bool parameters, keeps static focus
 * and selection state shared by all buttons, and routes a selection either to playback or to
 * fading out the current menu. Init needs Button and MenuSettings assigned, and it builds the
 * themed border and shadow children. Each frame, Update reads the Animator's "FadeInCompleted",
 * "Normal" and "Highlighted" bools and turns a change between them into one zoom or unzoom tween.
 * FadeIn and FadeOut set Animator triggers and tween the scale. The fade-in tween's completion
 * enables the zoom handling. After a fade-out, OnFadeOutCompleted shows the media of a selected
 * button or destroys a killed one.
 */
using System;
using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Backstage;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models;
using Assets.Scripts.Models.MenuBar;
using Assets.Scripts.Player.States;
using Assets.Scripts.ShadersControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Renvetec.Api.Common;
using Button = Renvetec.Api.Common.Button;

namespace Assets.Scripts.Components.Menu.Buttons
{
	[RequireComponent (typeof(Animator))]
	public class ActorButtonComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public const string PrefabName = "ActorButton";
		/// <summary>
		/// Used as the length of every scale tween, and by State to count the button as animating
		/// for this long after a tween starts.
		/// </summary>
		public const float AnimationDuration = 0.2f;

		public RawImage Image;
		public Material MirrorEffectMaterial;

		/// <summary>
		/// Added lazily and shared by zoom, unzoom, fade-in and fade-out, so each call overwrites
		/// the settings of whichever tween ran before it.
		/// </summary>
		private TweenScale _tweenScale = null;
		/// <summary>
		/// Set by Kill so that OnFadeOutCompleted destroys the object once the fade-out ends.
		/// </summary>
		private bool _kill = false;
		public MenuComponent ParentMenu;

		/// <summary>
		/// Holds the last state Update reacted to, so a state that persists across frames starts
		/// its tween only once.
		/// </summary>
		private string _lastAnimation = null;
		private float _lastStart = 0;

		private UnityEngine.UI.Button _engineButton;
		private MenuBarContextHolder _ctxHolder;
		private bool _focused = false;

		private Anim _anim;
		private Button _button;
		public Button Button { get { return _button; } set { _button = value; } }

		public MenuSettings MenuSettings { get; set; }

		public bool IsActive = true;

		private static ActorButtonComponent _selected;
		public static ActorButtonComponent LastFocused { get; set; }

		/// <summary>
		/// Returns the explicit selection if there is one, otherwise the last focused button.
		/// FadeIn clears the explicit selection.
		/// </summary>
		public static ActorButtonComponent Selected {
			get {
				if (_selected != null)
				return _selected;
				return LastFocused;
			}
			set { _selected = value; }
		}

		public Animator Animator;
		private GameObject _selection;
		private TweenCanvasAlpha _tweenCanvasAlpha;

		public UnityEngine.UI.Button EngineButton {
			get {
				if (_engineButton == null)
					_engineButton = GetComponent<UnityEngine.UI.Button>();

				return _engineButton;
			}
		}

		/// <summary>
		/// Checked by OnSelect and OnContextualSelect, which do nothing while it returns false.
		/// </summary>
		public Func<bool> IsInteractable = () => true;

		private ReflectControl _reflectControl;

		public ReflectControl ReflectionControl
		{
			get
			{
				if (_reflectControl == null)
					_reflectControl = GetComponentInChildren<ReflectControl>();

				return _reflectControl;
			}
		}

		public ActorButtonState State
		{
			get
			{
				// Idle only when the base layer is in "Normal" and AnimationDuration has passed
				// since the last tween start. For example, a tween started at t=10.0 reports
				// Animating until after t=10.2.
				return Animator.GetCurrentAnimatorStateInfo(0).IsName("Normal") && _lastStart + AnimationDuration < Time.time ? ActorButtonState.Idle : ActorButtonState.Animating;
			}
		}


		public bool LockZoom {
			get	;
			set ;
		}

		private GameObject _shadow;

		private bool _isInit;
		private TouchReceiverButton _touchReceiverButton;

		void Start()
		{
			// Removes the legacy Animation component so only the Animator and the tweens drive the
			// button.
			Destroy(GetComponent<Animation>()); //Remove legacy animation
		}

		public void Init ()
		{
			if (_isInit)
				return;

			// The first button to initialise becomes LastFocused, so Selected has a fallback
			// before anything is hovered or navigated.
			if (LastFocused == null)
				LastFocused = this;

			// Returns before setting _isInit, so a later call made once Button is assigned still
			// initialises the button.
			if(Button == null)
				return;

			ApplyThemeSettings();

			Animator.logWarnings = false;

			_isInit = true;
		}

		void InitButtonTouchComponents ()
		{
		 	if (EngineButton != null)
			{
				// EngineButton caches the UI Button in _engineButton, so that field is the
				// component destroyed here after a 0.1 s delay.
				Destroy (_engineButton, 0.1f);
			}

			if (_touchReceiverButton == null) _touchReceiverButton = gameObject.AddComponent<TouchReceiverButton>();
			// Uses ParentMenu, so it must be set before this runs. A short press then goes to
			// OnSelect and a long press to OnContextualSelect.
			_touchReceiverButton.ParentView = ParentMenu.View;
			_touchReceiverButton.OnShortPressAction = OnSelect;
			_touchReceiverButton.OnDirectLongPress = OnContextualSelect;
		}

		private void ApplyThemeSettings()
		{
			SetSelectionBorder();
			SetButtonShadow();
		}

		public void Update()
		{
			// Zoom handling waits for the fade-in tween to finish, because zoom and fade share one
			// TweenScale and would overwrite its targets.
			if (Animator.GetBool("FadeInCompleted"))
			{
				if (Animator.GetBool("Normal"))
				{
					OnNormal();
				}
				else if (Animator.GetBool("Highlighted"))
				{
					OnHighlight();
				}
			}

			// Focus is tracked even before the fade-in completes.
			if (Animator.GetBool("Highlighted"))
				LastFocused = this;
		}

		void OnNormal()
		{
			if (_lastAnimation=="Normal")
				return;

			// Set before PlayUnzoom, so if LockZoom skips the unzoom it is not retried until the
			// state changes again.
			_lastAnimation = "Normal";

			PlayUnzoom();

		}

		void OnHighlight()
		{
			if (_lastAnimation=="Highlighted")
				return;

			_lastAnimation = "Highlighted";

			PlayZoom();

		}

		public void PlayZoom()
		{
			if (_tweenScale == null)
			{
				_tweenScale = gameObject.AddComponent<TweenScale>();
				_tweenScale.ScaleXCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
				_tweenScale.ScaleYCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
				_tweenScale.ScaleZCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			}

			_tweenScale.Duration = AnimationDuration;

			_tweenScale.Name = "onHighlight";
			_tweenScale.OnCompleted = new UnityEvent();
			// Starts from the current scale, so an interrupted tween continues without a jump.
			_tweenScale.FromScale = this.gameObject.transform.localScale;
			// Scales uniformly. For example, ZoomSelected 1.2 targets (1.2, 1.2, 1.2).
			_tweenScale.ToScale = new Vector3(1, 1, 1) * MenuSettings.ZoomSelected;
			this.RunTween(_tweenScale.Name);

			_lastStart = Time.time;
		}

		public void PlayUnzoom()
		{
			// Only the unzoom is gated, so a locked button stays at its zoomed size.
			if (LockZoom)
				return;

			if (_tweenScale == null)
			{
				_tweenScale = gameObject.AddComponent<TweenScale>();
				_tweenScale.ScaleXCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
				_tweenScale.ScaleYCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
				_tweenScale.ScaleZCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			}

			_tweenScale.Duration = AnimationDuration;

			_tweenScale.Name = "onNormal";
			_tweenScale.OnCompleted = new UnityEvent();
			_tweenScale.FromScale = this.gameObject.transform.localScale;
			_tweenScale.ToScale = new Vector3(1, 1, 1) * MenuSettings.ZoomUnselected;

			this.RunTween(_tweenScale.Name);

			_lastStart = Time.time;

		}

		public void FadeOut()
		{
            // Clearing this stops Update from starting zoom tweens while the button fades out.
            Animator.SetBool("FadeInCompleted", false);
			Animator.SetTrigger("FadeOut");

			if (_tweenScale == null)
			{
				_tweenScale = gameObject.AddComponent<TweenScale>();
				_tweenScale.ScaleXCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
				_tweenScale.ScaleYCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
				_tweenScale.ScaleZCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			}

			_tweenScale.Duration = AnimationDuration;

			_tweenScale.Name = "FadeOut";
			float scale = 0f;
			// A selected button grows to twice its size as it leaves, while the others shrink to
			// nothing.
			if (Animator.GetBool("Selected"))
			{
				scale = 2.0f;
			}

			_tweenScale.OnCompleted = new UnityEvent();
			_tweenScale.FromScale = this.gameObject.transform.localScale;
			_tweenScale.ToScale = new Vector3(1, 1, 1) *scale;

			this.RunTween(_tweenScale.Name);

			_lastStart = Time.time;

		}

		public void FadeIn()
		{
			// Resets the shared selection and this button's Selected bool, because OnSelect
			// ignores a button whose Selected bool is still set.
			_selected = null;
			Animator.SetBool("FadeInCompleted", false);
            Animator.SetBool("Selected", false);
			Animator.SetTrigger("FadeIn");

			if (_tweenScale == null)
			{
				_tweenScale = gameObject.AddComponent<TweenScale>();
				_tweenScale.ScaleXCurve = AnimationCurve.EaseInOut(0,0,1,1);
				_tweenScale.ScaleYCurve = AnimationCurve.EaseInOut(0,0,1,1);
				_tweenScale.ScaleZCurve = AnimationCurve.EaseInOut(0,0,1,1);
			}

			_tweenScale.Duration = AnimationDuration;

			_tweenScale.Name = "FadeOut";
			_tweenScale.FromScale = this.gameObject.transform.localScale;
			_tweenScale.ToScale = new Vector3(1, 1, 1) *  (MenuSettings.ZoomUnselected);

			_tweenScale.OnCompleted = new UnityEvent();
			// The completion sets FadeInCompleted, which lets Update react to Normal and
			// Highlighted again.
			_tweenScale.OnCompleted.AddListener(FadeInCompleteted);

			this.RunTween (_tweenScale.Name);

			_lastStart = Time.time;

			if (ReflectionControl != null)
			{
				ReflectionControl.Refresh ();
			}
		}

		public void OnFadeOutCompleted ()
		{
			// Unity defers the destruction to the end of the frame, so the Selected check below
			// still runs.
			if (_kill)
				UnityEngine.Object.Destroy(gameObject);

			if (Animator.GetBool ("Selected"))
			{
				// The coroutine's body runs up to its yield at once when StartCoroutine is called.
				StartCoroutine (OnSelectCouroutine ());
				return;
			}
		}

		public void FadeInCompleteted ()
		{
            Animator.SetBool("FadeInCompleted", true);
        }

		public void FadeOutExpandCompleted ()
		{
		}

		public void Kill()
		{
			// The object is destroyed only after the fade-out ends and OnFadeOutCompleted is
			// called.
			FadeOut();
			_kill=true;
		}

		public void SetNavigation (int position, int colcount, int rowCount, Func<int, Selectable> select, int totalButtonsOnPages, int pageIndex)
		{
			// Converts the page-relative position into an index across all pages, while select
			// takes the page-relative index. For example, 4 columns, 3 rows, page 1 and position 2
			// give pos 14.
			int pos = pageIndex* (rowCount*colcount) + position;

			Selectable right = null;
			if (pos + 1 <= totalButtonsOnPages-1)
			{
				right = select(position + 1);
			}

			Selectable down = null;
			if (pos + colcount <= totalButtonsOnPages-1)
			{
				down = select(position + colcount);
			}
			else
			{
				// With no button directly below, down falls to the last button on the page. With
				// 16 buttons and the numbers above, pos + 4 = 18 is past the end, so down is
				// select(15 - 12) = select(3).
				down = select(totalButtonsOnPages-1 - pageIndex*(rowCount*colcount));
			}

			// Left and up are passed without bounds checks, for example position - 1 = -1 on the
			// first button, so select must handle out-of-range indices.
			EngineButton.navigation = new Navigation
			{
				mode = Navigation.Mode.Explicit,
				selectOnDown = down,
				selectOnLeft = select(position - 1),
				selectOnRight = right,
				selectOnUp = select(position - colcount)
			};

		}

		public void OnContextualSelect() {
			if (!IsInteractable())
				return;
			_selected = this;
			LastFocused = this;
			Selected = this;

			TouchContextualAction (_selected.gameObject);

			if (ParentMenu!=null)
				ParentMenu.OnContextualSelect (this);
		}

		public void SetInteractable(bool value)
		{
			EngineButton.interactable = value;
		}

		public void OnSelect()
		{
            if (!IsInteractable())
                return;

			if (Animator.GetBool("Selected"))
				return;

			// With parental control on, playable items start at once instead of going through the
			// menu fade-out.
			if (RenvetecBusiness.Instance.IsParentalControlActive)
			{
				SelectAsChildren ();
				return;
			}

			SelectAsParent ();
		}

		private void SelectAsParent ()
		{
			// Bonus videos open directly. Other types are marked Selected and the menu fades out,
			// after which OnFadeOutCompleted shows the media.
			if (Button.Type != ButtonType.BonusVideo)
			{
				Animator.SetBool("Selected", true);
				_selected = this;

				RenvetecController.Instance.FadeOutLastMenu();
			}
			else
			{
				RenvetecController.Instance.ShowMedia(Button);
			}
		}

		private void SelectAsChildren ()
		{
			// Named, episode and custom videos play immediately. Every other type takes the same
			// fade-out path as SelectAsParent.
			switch (Button.Type)
			{
				case ButtonType.NamedVideo:
				case ButtonType.Episode:
				case ButtonType.CustomVideo:
					RenvetecController.Instance.PlaySelected(Button);
					break;
				default:
					Animator.SetBool("Selected", true);
					_selected = this;

					RenvetecController.Instance.FadeOutLastMenu();
					break;
			}
		}

		public IEnumerator OnSelectCouroutine()
		{
			RootController.Instance.HideContextualPopup();

			RenvetecController.Instance.ShowMedia(Button);

			yield break;
		}

		//set contextual action ("Delete", "Detail" or "Play" text and buttons mapping)
		public void Refresh ()
		{
			// The holder is added once and then reused. A button type not listed below leaves its
			// previous context and source unchanged.
			if (_ctxHolder == null)
				_ctxHolder = gameObject.AddComponent<MenuBarContextHolder> ();
			switch (Button.Type)
			{
				case ButtonType.NamedVideo:
					_ctxHolder.Source = _button;
					// Reads InGroup at the moment of the refresh, so the context does not follow
					// later changes until Refresh runs again.
					_ctxHolder.ContextType = RenvetecController.Instance.InGroup ? MenuBarContextsEnum.FileInGroupButton : MenuBarContextsEnum.FileNotInGroupButton;
					break;
				case ButtonType.Episode:
					_ctxHolder.Source = _button;
					_ctxHolder.ContextType = MenuBarContextsEnum.TVShowEpisodeButton;
					break;
				case ButtonType.Serie:
					_ctxHolder.ContextType = MenuBarContextsEnum.TvShowButton;
					_ctxHolder.Source = _button;
					break;
				case ButtonType.Season:
					_ctxHolder.ContextType = MenuBarContextsEnum.TvShowSeasonButton;
					_ctxHolder.Source = _button;
					break;
				case ButtonType.CustomVideo:
					_ctxHolder.ContextType = MenuBarContextsEnum.CustomButton;
					_ctxHolder.Source = _button;
					break;
				case ButtonType.CustomGroup:
					_ctxHolder.ContextType = MenuBarContextsEnum.CustomGroupButton;
					_ctxHolder.Source = _button;
					break;
				case ButtonType.Menu:
					_ctxHolder.ContextType = MenuBarContextsEnum.MenuButton;
					_ctxHolder.Source = _button;
					break;
				case ButtonType.BonusVideo:
					_ctxHolder.ContextType = MenuBarContextsEnum.BonusVideoButton;
					_ctxHolder.Source = _button;
					break;
				case ButtonType.BonusCategory:
					_ctxHolder.ContextType = MenuBarContextsEnum.BonusCategoryButton;
					_ctxHolder.Source = _button;
					break;
				case ButtonType.Category:
					_ctxHolder.ContextType = MenuBarContextsEnum.CategoryButton;
					_ctxHolder.Source = _button;
					break;
				case ButtonType.FirstLetter:
					_ctxHolder.ContextType = MenuBarContextsEnum.FirstLetterMenu;
					_ctxHolder.Source = _button;
					break;
			}

			UpdateSelectionBorderLayout();
		}

		public void SetActive(bool val, bool stopRefresh=false)
		{
			//Activate child only if val was modified from the last call of SetActive
			if (IsActive != val)
			{
				IsActive = val;

				for (int i = 0; i < transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(val);
				}
			}
		}

		public void SetTexture(RenderTexture buttonAtlas, Rect uvRect)
		{
			// Several buttons can share one atlas texture, and each shows its own uvRect region of
			// it.
			Image.texture = buttonAtlas;
			Image.uvRect = uvRect;
		}

		private void SetSelectionBorder ()
		{
			string selectionBorder = MenuSettings.SelectionBorderPrefab;
			if (!string.IsNullOrEmpty(selectionBorder))
			{
				_selection = GUIHelper.Instanciate(GUIHelper.GetThemedPrefab (selectionBorder), gameObject);
				// "Front" draws the border above the other children. Any other value puts it
				// behind them.
				if (MenuSettings.SelectionBorderPosition == "Front")
				{
					_selection.transform.SetAsLastSibling ();
				}
				else
				{
					_selection.transform.SetAsFirstSibling ();
				}
				_selection.name = "Selection";

				UpdateSelectionBorderLayout ();

				//Add tween alpha component to use as animation on selection gain/lost
				_tweenCanvasAlpha = _selection.AddComponent<TweenCanvasAlpha> ();
				// The border starts invisible. Rebind makes the Animator pick up bindings to the
				// newly added child.
				if (_selection.GetComponent<CanvasGroup> ()!=null)
					_selection.GetComponent<CanvasGroup> ().alpha=0;

				Animator.Rebind ();
			}
		}

		private void UpdateSelectionBorderLayout ()
		{
			if (_selection == null)
				return;

			RectTransform rt = _selection.transform as RectTransform;
			var m = MenuSettings.SelectionBorderMargin;

			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.pivot = new Vector2(0.5f, 0.5f);
			// Stretches the border to the button's edges and then insets it by the margins. For
			// example, Left 5 gives offsetMin.x 5.
			rt.offsetMin = new Vector2(m.Left, m.Bottom);
			rt.offsetMax = new Vector2(-m.Right, -m.Top);
		}

		private void SetButtonShadow ()
		{
			string buttonShadow = MenuSettings.ButtonShadowPrefab;
			if (!string.IsNullOrEmpty(buttonShadow))
			{
				_shadow = GUIHelper.Instanciate(GUIHelper.GetPrefab (buttonShadow), gameObject);
				_shadow.transform.SetAsFirstSibling ();
				_shadow.name = "Shadow";

				UpdateButtonShadowLayout ();
			}
		}

		private void UpdateButtonShadowLayout ()
		{
			if (_shadow == null)
				return;

			RectTransform rt = _shadow.transform as RectTransform;
			// Fixed negative margins push the shadow outside the button on every side, because
			// offsetMin takes Left and Bottom and offsetMax takes the negated Right and Top.
			var m = new Thickness(-17f, -12f, -17f, -22f);

			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.pivot = new Vector2(0.5f, 0.5f);
			rt.offsetMin = new Vector2(m.Left, m.Bottom);
			rt.offsetMax = new Vector2(-m.Right, -m.Top);
		}

		public float GetHeightWithSpacing ()
		{
			// Adds one unit of spacing to the adjusted button height and divides by the frame
			// height, which expresses the height as a fraction of the frame.
			return (StageDirectorComponent.AjustWidthHeightToCurrentRenderTextureSize(MenuSettings.ButtonWidth, MenuSettings.ButtonHeight, true).y + 1) / StageDirectorComponent.FRAME_SIZE_HEIGHT;
		}

		private void TouchContextualAction ( GameObject selected)
		{
		    
		}

	    public void OnPointerEnter(PointerEventData eventData) {
		    // Hovering selects the button through the EventSystem, the same focus path that
		    // keyboard navigation uses.
		    EventSystem.current.SetSelectedGameObject(gameObject);
		}

	    public void OnPointerExit(PointerEventData eventData) {
		    // Clears the selection only if it is still this button, so leaving this button does
		    // not undo a selection that has already moved elsewhere.
		    if (EventSystem.current.currentSelectedGameObject == gameObject) {
			    EventSystem.current.SetSelectedGameObject(null);
		    }

		}
	}
}
