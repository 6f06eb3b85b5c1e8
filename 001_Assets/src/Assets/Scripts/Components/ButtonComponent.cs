/*
 * Drives one menu tile bound to a Button model. It picks a poster or fallback sprite, sets the
 * title, icons, reflection and header strip, attaches a MenuBarContextHolder that matches the tile
 * type, and runs scale tweens for fade-in, fade-out, highlight and normal states. Update polls
 * Animator booleans every frame and starts hover tweens only after the FadeIn tween's completion
 * callback sets FadeInCompleted. OnSelect either plays media at once or marks the tile selected
 * and fades out the menu; when OnFadeOutCompleted is called, it destroys killed tiles and opens
 * the selected one. The static _selected and LastFocused are shared by all tiles, and Button must
 * be assigned before Refresh, HeaderNeeded or SetDefaultSprite runs, because they dereference it.
 */
using UnityEngine;
using System.Collections;
using Renvetec.Api.Common;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;
using Assets.Scripts.Components.EditMedia;
using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Models.MenuBar;
using Assets.Scripts.Models;
using System.Xml.XPath;
using static Assets.Scripts.Models.MenuBar.MenuBarModel;
using Assets.Scripts.Components.Menu;
using System;

namespace Assets.Scripts.Components
{

	/// <summary>
	/// Unity adds an Animator with this component because every state flag here lives in Animator
	/// parameters; Start still falls back to GetComponent if the serialized field is empty.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class ButtonComponent : MonoBehaviour
	{
		/// <summary>
		/// Tile chosen by the last selection that went through the fade-out path, shared across
		/// instances; FadeIn clears it, and the Selected getter falls back to LastFocused while it
		/// is null.
		/// </summary>
		private static ButtonComponent _selected;
		/// <summary>
		/// Runs each frame. Hover tweens wait for FadeInCompleted so they do not override the
		/// fade-in scale, and OnHighlight and OnNormal guard on _lastAnimation so a tween starts
		/// only on a state change, not on every frame.
		/// </summary>
		public void Update()
		{
			if (this.Animator.GetBool("FadeInCompleted"))
			{
				if (this.Animator.GetBool("Highlighted"))
				{
					this.OnHighlight();
				}
				else if (this.Animator.GetBool("Normal"))
				{
					this.OnNormal();
				}
			}
			// LastFocused follows the highlighted tile even during fade-in, so the Selected
			// fallback always points at the latest hovered tile.
			if (this.Animator.GetBool("Highlighted"))
			{
				LastFocused = this;
			}
		}
		/// <summary>
		/// Shows a header strip above the poster only for Movie or Custom tiles outside the search
		/// menu when HeaderOnMovie is enabled. Additional items other than 4K look up a technical
		/// logo sprite, while 4K builds a path from container and video definition. If no header is
		/// applied, the strip is hidden and the image container's top offset goes back to 0.
		/// </summary>
		public void HeaderNeeded()
		{
			bool displayImage = false;

			if (RenvetecBusiness.Instance.Settings.HeaderOnMovie &&
				(this._button.Type == ButtonType.Movie || this._button.Type == ButtonType.Custom) && MenuSettings.MenuCode != MenuCode.search &&
				(this._button.AdditionalItem != AdditionalItemType._Unknown && this._button.AdditionalItem != AdditionalItemType._4K))
			{
				

				// The lowercased enum name is matched against each known logo; FirstOrDefault
				// yields null when nothing matches, which leaves displayImage false.
				TechnicalLogo logo = MediaDictionary.AdditionalItemTypeList.Values.FirstOrDefault(k => k.Match(this._button.AdditionalItem.ToString().ToLower()));
				if (logo != null && !string.IsNullOrWhiteSpace(logo.SpriteName))
				{
					string pathToFile = "component/Themes/Headers/" + logo.SpriteName;
					displayImage = IsHeaderApplied(pathToFile);
				}
			}
			else if (RenvetecBusiness.Instance.Settings.HeaderOnMovie && (this._button.Type == ButtonType.Movie || this._button.Type == ButtonType.Custom)
				&& MenuSettings.MenuCode != MenuCode.search && (this._button.AdditionalItem == AdditionalItemType._4K))
			{
				string path = Converter.GetHeaderRessourcePath(this._button.Container, this._button.VideoDefinition);
				displayImage = IsHeaderApplied(path);
			}

			if (!displayImage && this.HeaderMovieImage != null)
			{
				this.HeaderMovieImage.gameObject.SetActive(false);
				this.ImageContainer.offsetMax = new Vector2(this.ImageContainer.offsetMax.x, 0);
			}
		}
		/// <summary>
		/// Loads the sprite at path and, on success, shows it at the texture's height and pushes
		/// the image container's top edge down by the same amount so poster and header do not
		/// overlap. Example: a 40-pixel-tall texture gives sizeDelta (0, 40) and offsetMax.y of
		/// -40. A blank path or a missing sprite returns false and changes nothing.
		/// </summary>
		private bool IsHeaderApplied(string path)
		{
			if (string.IsNullOrWhiteSpace(path))
				return false;

			Sprite sprite = null;
			sprite = RenvetecBusiness.Instance.GetSpriteFromResource(path);
			if (sprite != null)
			{
				this.HeaderMovieImage.sprite = sprite;
				this.HeaderMovieImage.gameObject.SetActive(true);
				this.HeaderMovieImage.rectTransform.sizeDelta = new Vector3(0, this.HeaderMovieImage.sprite.texture.height);
				this.ImageContainer.offsetMax = new Vector2(this.ImageContainer.offsetMax.x, -this.HeaderMovieImage.sprite.texture.height);
				return true;
			}
			return false;

		}
		/// <summary>
		/// Fills the four world-space corners in Unity's order: bottom-left, top-left, top-right,
		/// bottom-right. The transform must be a RectTransform, since the as-cast is not checked.
		/// </summary>
		public Vector3[] GetCorners()
		{
			var rcorner = new Vector3[4];
			(this.transform as RectTransform).GetWorldCorners(rcorner);
			return rcorner;
		}
		/// <summary>
		/// Sets explicit navigation for a row-major grid: left and right are position ±1, up and
		/// down are position ± colcount. Example: with colcount 5 at position 7, down asks
		/// select(12), up select(2), left 6 and right 8. Indices can be negative or past the end,
		/// and the callback decides what they map to.
		/// </summary>
		public void SetNavigation(int position, int colcount, Func<int, Selectable> select)
		{
			if (EngineButton != null)
			{
				EngineButton.navigation = new Navigation()
				{
					mode = Navigation.Mode.Explicit,
					selectOnDown = select(position + colcount),
					selectOnLeft = select(position - 1),
					selectOnRight = select(position + 1),
					selectOnUp = select(position - colcount)
				};
			}
		}
		/// <summary>
		/// EngineButton is resolved lazily and used here without a check, so the GameObject needs a
		/// UnityEngine.UI.Button.
		/// </summary>
		public void SetInteractable(bool value)
		{
			
			this.EngineButton.interactable = value;
		}
		/// <summary>
		/// Under parental control, playable types start at once; otherwise every type takes the
		/// selected/fade-out path that later opens the media view.
		/// </summary>
		public void OnSelect()
		{
			if (RenvetecBusiness.Instance.IsParentalControlActive)
			{
				SelectAsChildren();
			}
			else
			{
				SelectAsParent();
			}
		}
		/// <summary>
		/// The Selected flag makes FadeOut grow this tile to double size instead of shrinking it.
		/// The ShowMedia call itself happens later, in OnFadeOutCompleted, after the menu fade-out
		/// triggered here.
		/// </summary>
		private void SelectAsParent()
		{
			this.Animator.SetBool("Selected", true);
			_selected = this;
			RenvetecController.Instance.FadeOutLastMenu();
		}
		/// <summary>
		/// Movie, Episode and Custom tiles call PlaySelected without touching animation state or
		/// _selected; other types do the same steps as SelectAsParent.
		/// </summary>
		private void SelectAsChildren()
		{
			switch (this.Button.Type)
			{
				case ButtonType.Movie:
				case ButtonType.Episode:
				case ButtonType.Custom:
					RenvetecController.Instance.PlaySelected(this.Button);
					return;
				default:
					this.Animator.SetBool("Selected", true);
					_selected = this;
					RenvetecController.Instance.FadeOutLastMenu();
					return;
			}

		}
		/// <summary>
		/// Position of the bound Button in the parent menu's current ordering, which can differ
		/// from Index (sibling order); IndexOf gives -1 when the Button is absent.
		/// </summary>
		public int GetIndex()
		{
			return this.ParentMenu.CurrentOrdering.IndexOf(this._button);
		}
		/// <summary>
		/// A null Image makes this a no-op. A null sprite falls back to the type's placeholder and,
		/// in search results, a square envelope fit. A real sprite uses AspectMode with the
		/// texture's own ratio; the float cast keeps 1000x1500 at 0.667 instead of integer 0.
		/// </summary>
		public void SetTexture(Sprite sprite)
		{
			if (this.Image == null)
			{
				return;
			}
			this.currentSprite = sprite;
			if (this.currentSprite == null)
			{
				this.SetDefaultSprite();
				this.Image.sprite = this.defaultSprite;
				if (ImageFitter != null && IsSearchResult)
				{
					ImageFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
					ImageFitter.aspectRatio = 1;
				}
			}
			else
			{
				this.Image.sprite = this.currentSprite;
                if (this.ImageFitter != null)
                {
                    ImageFitter.aspectMode = this.AspectMode;
					this.ImageFitter.aspectRatio = this.currentSprite.texture.width / (float)this.currentSprite.texture.height;
                }
			}
		}
		/// <summary>
		/// Picks the placeholder by button type and by whether the tile is in the search menu.
		/// SearchPerson outside search, and SearchTrack in every case, keep the sprite the Image
		/// already holds, so Image must be assigned before this runs.
		/// </summary>
		private void SetDefaultSprite()
		{
		 

			switch (this.Button.Type)
			{
				case ButtonType.Movie:
				case ButtonType.Group:
				case ButtonType.Custom:
					{
						defaultSprite = IsSearchResult ? RenvetecBusiness.Instance.GetSpriteFromResource("component/Themes/SearchIcons/icones-recherche-movie") : RenvetecBusiness.Instance.GetSpriteFromResource("component/Themes/Posters/MovieNoPicture");
					}
					break;
				case ButtonType.TVShow:
				case ButtonType.Season:
				case ButtonType.Episode:
					defaultSprite = IsSearchResult ? RenvetecBusiness.Instance.GetSpriteFromResource("component/Themes/SearchIcons/icone-recherche-vide-tv-shows") : RenvetecBusiness.Instance.GetSpriteFromResource("component/Themes/Posters/TvShowNoPicture");
					break;
				case ButtonType.SearchPerson:
					{
						defaultSprite = IsSearchResult ? RenvetecBusiness.Instance.GetSpriteFromResource("component/Themes/SearchIcons/icone-recherche-vide-actors") : this.Image.sprite;
					}
					break;
				case ButtonType.SearchTrack:
					{
						defaultSprite = this.Image.sprite;
					}
					break;
				default:
					defaultSprite = RenvetecBusiness.Instance.GetSpriteFromResource("Resources/ElementsBackground/1px-transparent");
					break;
			}
		}
		/// <summary>
		/// True only when the parent menu and its Menu are both set and the code is search; a
		/// missing parent counts as not search.
		/// </summary>
		bool IsSearchResult 
			{ get => this.ParentMenu != null && this.ParentMenu.Menu != null && this.ParentMenu.Menu.Code == MenuCode.search; }
		/// <summary>
		/// Frees a loaded poster's texture and restores the placeholder. The comparison keeps the
		/// shared default sprite's texture from being destroyed.
		/// </summary>
		public void UnloadTexture()
		{
			if (this.Image.sprite != this.defaultSprite)
			{
				this.currentSprite = this.defaultSprite;
				UnityEngine.Object.Destroy(this.Image.sprite.texture);
				this.Image.sprite = this.defaultSprite;
			}
		}
		/// <summary>
		/// Clearing FadeInCompleted stops Update's hover tweens. The scale then tweens from its
		/// current value to 0, or to 2 for the selected tile. Replacing OnCompleted drops the
		/// FadeInCompleteted listener that FadeIn may have attached.
		/// </summary>
		public void FadeOut()
		{
			this.Animator.SetBool("FadeInCompleted", false);
			this.Animator.SetTrigger("FadeOut");
			if (this._tweenScale == null)
			{
				this._tweenScale = base.gameObject.AddComponent<TweenScale>();
				this._tweenScale.ScaleXCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				this._tweenScale.ScaleYCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				this._tweenScale.ScaleZCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			}
			this._tweenScale.Duration= tweenDuration;
			this._tweenScale.Name = "FadeOut";
			float finalScale = 0f;
			if (this.Animator.GetBool("Selected"))
			{
				finalScale = 2f;
			}
			this._tweenScale.OnCompleted = new UnityEvent();
			this._tweenScale.FromScale = base.gameObject.transform.localScale;
			this._tweenScale.ToScale = new Vector3(1f, 1f, 1f) * finalScale;
			
			this.RunTween(this._tweenScale.Name);
			this._lastStart = Time.time;
		}
		/// <summary>
		/// Resets _selected and every Animator flag, then tweens to ZoomUnselected. The completion
		/// listener sets FadeInCompleted, which is what re-enables Update's hover handling.
		/// </summary>
		public void FadeIn()
		{
			_selected = null;
			this.Animator.SetBool("Highlighted", false);
			this.Animator.SetBool("FadeInCompleted", false);
			this.Animator.SetBool("Selected", false);
			this.Animator.SetTrigger("FadeIn");
			if (this._tweenScale == null)
			{
				this._tweenScale = base.gameObject.AddComponent<TweenScale>();
				 
				this._tweenScale.ScaleXCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				this._tweenScale.ScaleYCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				this._tweenScale.ScaleZCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				 
			}
			this._tweenScale.Duration = tweenDuration;
			this._tweenScale.Name = "FadeOut";
		 
			this._tweenScale.FromScale = base.gameObject.transform.localScale;
			this._tweenScale.ToScale = new Vector3(1f, 1f, 1f) * this.MenuSettings.ZoomUnselected;
			this._tweenScale.OnCompleted = new UnityEvent();
			this._tweenScale.OnCompleted.AddListener(FadeInCompleteted);
			this.RunTween(this._tweenScale.Name);
			this._lastStart = Time.time;
		}
		/// <summary>
		/// Starts the fade-out and flags the tile so OnFadeOutCompleted destroys its GameObject.
		/// </summary>
		public void Kill()
		{
			this.FadeOut();
			this._kill = true;
		}
		/// <summary>
		/// Rebuilds the tile from the bound Button: context holder, title visibility, reflection,
		/// label, status icons, header and duration. Types not listed in the first switch end up
		/// with no context holder.
		/// </summary>
		public void Refresh()
		{
			// Destroy is deferred until the end of the frame, so the old holder and the new one
			// briefly coexist within this call.
			MenuBarContextHolder oldMenuBarContext = this.GetComponent<MenuBarContextHolder>();
			if (oldMenuBarContext != null)
				GameObject.Destroy(oldMenuBarContext);

			switch (this.Button.Type)
			{
				case ButtonType.Movie:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.Source = this._button;
						// Movie tiles use the episode contexts and pick the folder variant while
						// the controller reports being inside a group.
						context.ContextType =
							RenvetecController.Instance.InGroup ? MenuBarContextsEnum.TvShowFolderEpisode
						  : MenuBarContextsEnum.TvShowEpisode;
					}
					break;
				case ButtonType.Episode:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.Source = this._button;
						context.ContextType = MenuBarContextsEnum.TVShowEpisodeButton;
					}
					break;
				case ButtonType.TVShow:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.ContextType = MenuBarContextsEnum.TvShowButton;
						context.Source = this._button;
					}
					break;
				case ButtonType.Season:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.ContextType = MenuBarContextsEnum.TvShowSeasonButton;
						context.Source = this._button;
					}
					break;
				case ButtonType.Group:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.ContextType = MenuBarContextsEnum.CustomGroupButton;
						context.Source = this._button;
					}
					break;
				case ButtonType.Menu:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.ContextType = MenuBarContextsEnum.MenuButton;
						context.Source = this._button;
					}
					break;
				case ButtonType.Custom:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.ContextType = MenuBarContextsEnum.CustomButton;
						context.Source = this._button;
					}
					break;
				case ButtonType.Mire:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.ContextType = MenuBarContextsEnum.MireVideo;
						context.Source = this._button;
					}
					break;
				case ButtonType.CategoryMenu:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.ContextType = MenuBarContextsEnum.FirstLetterMenu;
						context.Source = this._button;
					}
					break;
				case ButtonType.TrinnovLogo:
					{
						MenuBarContextHolder context = this.gameObject.AddComponent<MenuBarContextHolder>();
						context.ContextType = MenuBarContextsEnum.Trinnov;
						context.Source = this._button;
					}
					break;

			}
			// Poster-style types show a title only when no sprite is loaded or TitleVisible is
			// true; the second group always shows it; unlisted types keep it hidden.
			bool titleVisible = false;
			switch (this.Button.Type)
			{
				case ButtonType.Movie:
				case ButtonType.TVShow:
				case ButtonType.Season:
				case ButtonType.Group:
				case ButtonType.Custom:
					{
						titleVisible = this.currentSprite == null || this.TitleVisible;
					}
					break;
				case ButtonType.Menu:
				case ButtonType.Image:
				case ButtonType.Episode:
				case ButtonType.Music:
				case ButtonType.Track:
				case ButtonType.SearchPerson:
				case ButtonType.SearchTrack:
				case ButtonType.Video:
				case ButtonType.Youtube:
				case ButtonType.CategoryMenu:
				case ButtonType.TrinnovLogo:
				case ButtonType.Device:
				case ButtonType.Mire:
				case ButtonType.MireSession:
					{
						titleVisible = true;
					}
					break;
			}

			if (this.ReflectionEffect != null)
			{
				switch (this.Button.Type)
				{
					case ButtonType.Movie:
					case ButtonType.TVShow:
					case ButtonType.Season:
					case ButtonType.Group:
					case ButtonType.Episode:
					case ButtonType.SearchTrack:
					case ButtonType.SearchPerson:
					case ButtonType.Custom:
						{
							this.ReflectionEffect.SetActive(RenvetecBusiness.Instance.Settings.HasAReflection);
						}
						break;
					default:
						{
							this.ReflectionEffect.SetActive(false);
						}
						break;
				}
			}
			LocalizationComponent localizeText;
			if (this.Text != null)
			{
				if (titleVisible)
				{
					this.Text.gameObject.SetActive(true);
					// Episode tiles get a prefixed label, e.g. Episode "3" and Text "Pilot" give
					// "3 : Pilot".
					if (!string.IsNullOrEmpty(_button.Episode))
					{
						this.Name = string.Format("{0} : {1}", _button.Episode, _button.Text);
					}
					else
					{
						this.Name = _button.Text;
					}

					this.Text.text = this.Name;
					// Translate runs after the raw name is written, so any LocalizationComponent
					// works on the new text.
					localizeText = this.Text.GetComponent<LocalizationComponent>();
                    if (localizeText != null)
                    {
						localizeText.Translate(true);


					}
				}
				else
				{
					this.Text.gameObject.SetActive(false);
					this.Text.text = string.Empty;
				}
			}
			if (this.GroupIcon != null)
			{
				this.GroupIcon.SetActive(this._button.Type == ButtonType.Group);
			}
			if (this.SeenIcon != null)
			{
				this.SeenIcon.SetActive(this._button.SeenState == SeenState.Seen);
			}
			if (this.OngoingIcon != null)
			{
				this.OngoingIcon.SetActive(this._button.SeenState == SeenState.Started);
			}
			this.HeaderNeeded();
			if (this.IsStarredIcon != null)
			{
				// The star appears only for ratings strictly above StartTrigger: 91 shows it, 90
				// does not.
				this.IsStarredIcon.SetActive(this._button.Rating100 > StartTrigger);
			}
			if(this.Duration != null)
            {
				// With no duration value, the label keeps whatever text it already had.
				if(this.Button.Duration.HasValue)
					this.Duration.text = RuntimeToString.FormatForTracks(this.Button.Duration.Value);
            }
		}
		/// <summary>
		/// Hides any contextual popup and opens the media view for this tile's Button, finishing in
		/// one step.
		/// </summary>
		public IEnumerator OnSelectCouroutine()
		{
			RootController.Instance.HideContextualPopup();

			RenvetecController.Instance.ShowMedia(this.Button);
			yield break;
		}
		/// <summary>
		/// Destroy is deferred, so the Selected check below still runs for a killed tile.
		/// </summary>
		public void OnFadeOutCompleted()
		{
			if (this._kill)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			if (this.Animator.GetBool("Selected"))
			{
				StartCoroutine(OnSelectCouroutine());
			}
		}
		/// <summary>
		/// Listener that FadeIn attaches to its tween; setting the flag lets Update start hover
		/// tweens.
		/// </summary>
		public void FadeInCompleteted()
		{
			this.Animator.SetBool("FadeInCompleted", true);
		}
		public void FadeOutExpandCompleted()
		{
		}
		/// <summary>
		/// Tweens from the current scale back to ZoomUnselected. The _lastAnimation guard turns
		/// repeated calls from Update into no-ops until OnHighlight runs.
		/// </summary>
		private void OnNormal()
		{
			if (this._lastAnimation == "Normal")
			{
				return;
			}
			this._lastAnimation = "Normal";
			if (this._tweenScale == null)
			{
				this._tweenScale = base.gameObject.AddComponent<TweenScale>();
				this._tweenScale.ScaleXCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				this._tweenScale.ScaleYCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				this._tweenScale.ScaleZCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				 
			}
			this._tweenScale.Duration = tweenDuration;
			this._tweenScale.Name = "onNormal";
			this._tweenScale.OnCompleted = new UnityEvent();
			this._tweenScale.FromScale = base.gameObject.transform.localScale;
			this._tweenScale.ToScale = new Vector3(1f, 1f, 1f) * this.MenuSettings.ZoomUnselected;
			 
			this.RunTween(this._tweenScale.Name);
			this._lastStart = Time.time;
		}
		/// <summary>
		/// Counterpart of OnNormal that zooms to ZoomSelected.
		/// </summary>
		private void OnHighlight()
		{
			if (this._lastAnimation == "Highlighted")
			{
				return;
			}
			this._lastAnimation = "Highlighted";
			if (this._tweenScale == null)
			{
				this._tweenScale = base.gameObject.AddComponent<TweenScale>();
			 
				this._tweenScale.ScaleXCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				this._tweenScale.ScaleYCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				this._tweenScale.ScaleZCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				 
			}
			this._tweenScale.Duration = tweenDuration;
			this._tweenScale.Name = "onHighlight";
			this._tweenScale.OnCompleted = new UnityEvent();
			this._tweenScale.FromScale = base.gameObject.transform.localScale;
			this._tweenScale.ToScale = new Vector3(1f, 1f, 1f) * this.MenuSettings.ZoomSelected;
			 
			this.RunTween(this._tweenScale.Name);
			this._lastStart = Time.time;
		}

		/// <summary>
		/// Rating threshold for the starred icon, compared with a strict greater-than in Refresh.
		/// </summary>
		const int StartTrigger = 90;

		public Renvetec.Api.Common.Button Button
		{
			get
			{
				return this._button;
			}
			set
			{
				this._button = value;
			}
		}

		public MenuComponent ParentMenu;
		public Text Text;
		public Image Image;
		public AspectRatioFitter ImageFitter;
		public Animator Animator;
		public Text Duration;
        public Image BackgroundShadow;
        private TweenScale _tweenScale;
		private Sprite defaultSprite, currentSprite;
		public int CurrentPage;
		public string Name;
		/// <summary>
		/// MenuSettings.ForceTitleVisible overrides a false stored value; the setter changes only
		/// the stored value.
		/// </summary>
		public bool TitleVisible
		{
			get
			{
				if (this.MenuSettings != null)
				{
					return this._titleVisible || this.MenuSettings.ForceTitleVisible;
				}
				return this._titleVisible;
			}
			set
			{
				this._titleVisible = value;
			}
		}
		public string Infos { get; set; }
		public CanvasGroup CanvsGroup;
		public GameObject ReflectionEffect;
		public Image HeaderMovieImage;
		public RectTransform ImageContainer;
		public GameObject GroupIcon;
		public GameObject SeenIcon;
		public GameObject OngoingIcon;
		public GameObject IsStarredIcon;
		public bool IsActive = true;
		private bool _kill;
		private string _lastAnimation;
		private float _lastStart;
		private AspectRatioFitter.AspectMode _aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
		private bool _titleVisible;
		private Renvetec.Api.Common.Button _button;
		public SeenState SeenState { get => _button.SeenState; }
		public AspectRatioFitter.AspectMode AspectMode
		{
			get
			{
				return this._aspectMode;
			}
			set
			{
				this._aspectMode = value;
			}
		}
		/// <summary>
		/// Start assigns it for the first tile that starts, and Update reassigns it for any
		/// highlighted tile; shared by all instances.
		/// </summary>
		public static ButtonComponent LastFocused { get; set; }
		/// <summary>
		/// The getter falls back to LastFocused, so callers get a tile even when nothing has been
		/// selected.
		/// </summary>
		public static ButtonComponent Selected
		{
			get
			{
				if (_selected != null)
				{
					return _selected;
				}
				return ButtonComponent.LastFocused;
			}
			set
			{
				_selected = value;
			}
		}
		/// <summary>
		/// Sibling order in the hierarchy, distinct from GetIndex.
		/// </summary>
		public int Index { get => transform.GetSiblingIndex(); }

		public MenuSettings MenuSettings { get; set; }

		/// <summary>
		/// Toggles only the children, not the tile's own GameObject, so this component keeps
		/// receiving Update; an unchanged value skips the loop.
		/// </summary>
		public void SetActive(bool val, bool stopRefresh = false)
		{
			if (this.IsActive != val)
			{
				IsActive = val;
				for (var i = 0; i < this.transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(val);
				}
			}
		}

		/// <summary>
		/// Cached on first access; a lookup that returns null is retried on the next access.
		/// </summary>
		UnityEngine.UI.Button _engineButton;
		public UnityEngine.UI.Button EngineButton
		{
			get
			{

				if (_engineButton == null)
				{
					_engineButton = this.GetComponent<UnityEngine.UI.Button>();
				}
				return _engineButton;
			}
		}

		/// <summary>
		/// The first tile to start claims LastFocused even without a Button; tiles with no Button
		/// stop there. Any legacy Animation component is removed, and the placeholder sprite is
		/// resolved one frame later unless SetTexture already set it.
		/// </summary>
		private IEnumerator Start()
		{
			
			if(LastFocused == null)
            {
				LastFocused = this;
            }

			if (this.Button == null)
			{
				yield break;
			}
			if (this.Animator == null)
			{
				this.Animator = base.GetComponent<Animator>();
			}
			this.CanvsGroup = base.GetComponent<CanvasGroup>();
			UnityEngine.Object.Destroy(base.GetComponent<UnityEngine.Animation>());
			yield return null;
			if (this.defaultSprite == null)
			{
				this.SetDefaultSprite();
			}
			this.Animator.logWarnings = false;
			yield break;
		}
		/// <summary>
		/// Duration given to every scale tween this tile runs.
		/// </summary>
		private float tweenDuration =0.2f;
	}
}
