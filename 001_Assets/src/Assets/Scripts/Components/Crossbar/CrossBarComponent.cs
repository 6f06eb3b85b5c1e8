/*
 * Runs a keyboard-driven cross-shaped menu: a horizontal row of panels and, for the selected
 * panel, a vertical column of its items. Toogle picks a context from MenuBarContexts and then
 * opens or closes the bar. OnOpen keeps the panels that have a visible item and starts a coroutine
 * that spawns one panel button per frame. ShowPanel then places those buttons and starts a second
 * coroutine that spawns the panel's items. Arrow keys shift two indices, which are wrapped and
 * mapped onto placeholder slots, and _ready blocks input while buttons spawn or a popup is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Business.MenuBarOptions;
using Assets.Scripts.Components.Layout;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Crossbar
{
	public class CrossBarComponent : AbstractContextualBarComponent
	{
		[SerializeField] private LayoutGridElement[] _horizontalPanelPlaceHolders;
		[SerializeField] private LayoutGridElement[] _verticalPanelPlaceHolders;
		[SerializeField] private GameObject _horizontalPanelButtonPrefab;
		[SerializeField] private GameObject _verticalPanelButtonPrefab;
		[SerializeField] private Transform _horizontalPanel;
		[SerializeField] private Transform _verticalPanel;
		[SerializeField] private Canvas _canvas;
		[SerializeField] private Text _versionText;
		[SerializeField] private Text _serverText;
		[SerializeField] private Text _collectionText;

		/// <summary>
		/// Panels of the current context that have at least one visible item, rebuilt on each
		/// OnOpen; _indexPanel indexes both this list and the horizontal button list, which are
		/// built in the same order.
		/// </summary>
		private List<MenuBarPanelContext> _panels;
		private int _indexPanel;
		/// <summary>
		/// Index of the selected vertical element; ShowPanel resets it to 0 whenever a panel is
		/// shown.
		/// </summary>
		private int _indexButtons;
		private List<CrossBarHorizontalElementComponent> _horizontalPanelButtons;
		private List<CrossBarElementComponent> _verticalPanelElements;
		/// <summary>
		/// False while buttons are being spawned or a popup is open; Update ignores arrow keys
		/// until it is true again.
		/// </summary>
		private bool _ready;
		/// <summary>
		/// The coroutine creating the bar's buttons frame by frame; closing the bar stops it.
		/// </summary>
		private Coroutine _showButtons;

		private void Start()
		{
			_versionText.text = UnityVersion.Version;
			// The bar starts hidden; wherever this class sets IsVisible, it sets the canvas flag
			// to the same value.
			IsVisible = _canvas.enabled = false;

			// Registers each type whose name ends with "Option" under its MenuBarItemsEnum value,
			// before any context is built; names that do not match are skipped.
			Type[] allItems = Assembly.GetAssembly(typeof(IMenuBarOption)).GetTypes().Where(k => k.Name.EndsWith("Option")).ToArray();
			foreach(Type t in allItems)
			{
				// Type.Name carries no namespace, so a type named XOption is looked up as the enum
				// name X.
				string rawItemName = t.Name.Split('.').Last().Replace("Option","");
				try
				{
					MenuBarItemsEnum item = (MenuBarItemsEnum)Enum.Parse(typeof(MenuBarItemsEnum), rawItemName);
					MenuBarContexts.Register(item, (IMenuBarOption)Activator.CreateInstance(t));
				}
				catch (Exception)
				{
				}
			}
		}

		public override void OnClose(bool forceClose = false)
		{
			// Stops any spawning coroutine first, so that it cannot add elements to the lists
			// emptied below.
			if (_showButtons != null)
				StopCoroutine(_showButtons);
			DestroyAllElements();
			GetComponent<SlidePanelComponent>().Init(new MenuBarItem[0]);
			IsVisible = _canvas.enabled = false;
			GetComponent<ViewComponent>().FocusOut();
		}

		public override void Reset()
		{

		}

		/// <summary>
		/// With a holder, the holder's context and source are swapped in before toggling; without
		/// one, the context already held is toggled. A missing context or panel list returns
		/// without changing visibility, and opening is skipped when the context has no panels.
		/// </summary>
		public override void Toogle(MenuBarContextHolder ctxHolder = null, bool contextualOnly = false)
		{
			if (ctxHolder != null)
			{
				Context = MenuBarContexts.Get(ctxHolder.ContextType);
				if (Context == null)
				{
					return;
				}

				if (Context.Panels == null)
				{
					return;
				}

				if (contextualOnly)
				{
					// Filters Context.Panels in place, dropping every panel whose
					// IsContextualPanel is false.
					Context.Panels.RemoveAll(p => !p.IsContextualPanel);
				}

				Context.Source = ctxHolder.Source;
			}

			if (IsVisible)
			{
				OnClose();
			}
			else
			{
				if (Context.Panels.Count > 0)
				{
					OnOpen();
				}
			}

		}

		public void Update()
		{
			// Right/Left move between panels and Down/Up between items. An index may step one past
			// either end here; ShowPanel or UpdateVerticalElements wraps it.
			if(_ready && IsVisible)
			{
				if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					_indexPanel += 1;
					ShowPanel(false);
				}

				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					_indexPanel -= 1;
					ShowPanel(false);
				}

				if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					_indexButtons += 1;
					UpdateVerticalElements();
				}

				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					_indexButtons -= 1;
					UpdateVerticalElements();
				}
			}

		}

		public void OnSubmit()
		{
			StartCoroutine(OnSubmitCoroutine());
		}

		/// <summary>
		/// With a popup, input stays blocked until the popup's WaitForClose finishes; without one,
		/// the element's click runs at once.
		/// </summary>
		private IEnumerator OnSubmitCoroutine()
		{
			Popup popup = _verticalPanelElements[_indexButtons].GetPopup();
			if (popup != null)
			{
				_ready = false;
				popup.Show();
				yield return popup.WaitForClose();
				_ready = true;
			}
			else
			{
				_verticalPanelElements[_indexButtons].OnClick();
			}
		}

		/// <summary>
		/// Lays out the vertical column around _indexButtons. Placeholder slot 2 holds the selected
		/// element, so element i goes to slot i - _indexButtons + 2, and elements falling outside
		/// the placeholder array are deactivated.
		/// </summary>
		private void UpdateVerticalElements()
		{
			bool animated = false;
			// Animated is true only when the index stepped past either end, that is on a wrap; its
			// inverse is what SetGridData and SetActive receive.
			if (_indexButtons < 0 || _indexButtons > _verticalPanelElements.Count - 1)
			{
				animated = true;
			}

			// Mathf.Repeat wraps the index: with 5 elements, -1 becomes 4 and 5 becomes 0.
			_indexButtons = (int)Mathf.Repeat(_indexButtons, _verticalPanelElements.Count);

			for (int i = 0; i < _verticalPanelElements.Count; i++)
			{
				// Example: with _indexButtons at 3, element 3 lands in slot 2 (selected), element
				// 1 in slot 0, and element 0 at -1, which is hidden.
				int position = i - _indexButtons + 2;

				if(position >= 0 && position < _verticalPanelPlaceHolders.Length)
				{
					_verticalPanelElements[i].SetGridData(
						_verticalPanelPlaceHolders[position].RelativePosition,
						_verticalPanelPlaceHolders[position].RelativeScale,
						!animated
					);

					if(!_verticalPanelElements[i].IsActive())
					{
						_verticalPanelElements[i].SetActive(true, !animated);
					}

					_verticalPanelElements[i].SetSelected(position == 2);
				}
				else
				{
					_verticalPanelElements[i].SetSelected(false);
					_verticalPanelElements[i].SetActive(false, !animated);
				}
			}
		}

		/// <summary>
		/// Applies the same mapping to the horizontal row, with slot 1 as the selected panel, then
		/// rebuilds the vertical column for that panel.
		/// </summary>
		private void ShowPanel(bool fromOpening)
		{
			bool animated = false;
			if (_indexPanel < 0 || _indexPanel > _horizontalPanelButtons.Count - 1)
			{
				animated = true;
			}
			_indexPanel = (int)Mathf.Repeat(_indexPanel, _horizontalPanelButtons.Count);

			_indexButtons = 0;
			for (int i = 0; i < _horizontalPanelButtons.Count; i++)
			{
				// Example: with _indexPanel at 0, panel 0 takes slot 1 and panel 1 slot 2; no
				// panel maps to slot 0, so the left slot stays empty.
				int position = i - _indexPanel + 1;
				if(position >= 0 && position < _horizontalPanelPlaceHolders.Length)
				{
					// The last argument is true only for an ordinary step that neither wraps nor
					// comes from OnOpen.
					_horizontalPanelButtons[i].SetTransform
						(_horizontalPanelPlaceHolders[position].transform.position, _horizontalPanelPlaceHolders[position].GetScale(),
						(!animated && !fromOpening));

					if(!_horizontalPanelButtons[i].IsActive())
					{
						_horizontalPanelButtons[i].SetActive(true, !animated);
					}

					_horizontalPanelButtons[i].SetSelected(position == 1);
				}
				else
				{
					_horizontalPanelButtons[i].SetSelected(false);
					_horizontalPanelButtons[i].SetActive(false, !animated);
				}
			}

			// Stored so that OnClose can stop it. Because Update ignores keys while _ready is
			// false, Update cannot call ShowPanel again until this coroutine has finished.
			_showButtons = StartCoroutine(ShowButtonsForThisPanel());
		}

		/// <summary>
		/// Spawns one vertical element per visible item, one per frame, starting at slot 2 so that
		/// the first visible item is the selected one. Items past the last placeholder are created
		/// inactive, hidden items are skipped without yielding, and _ready turns true only after
		/// every element exists.
		/// </summary>
		private IEnumerator ShowButtonsForThisPanel()
		{
			_ready = false;
			DestroyVerticalElements();
			// The slide panel shows the same options as slide items, for touch.
			GetComponent<SlidePanelComponent>().Init(_panels[_indexPanel].Items);

			int index = 2;
			foreach (MenuBarItem item in _panels[_indexPanel].Items)
			{
				if (item.IsVisible == null || item.IsVisible())
				{
					CrossBarElementComponent newElement = Instantiate
						(_verticalPanelButtonPrefab, _verticalPanel).GetComponent<CrossBarElementComponent>();

					newElement.InitItem(item);
					newElement.SetGridHandler(_canvas.GetComponent<LayoutGridHandler>());

					if (index < _verticalPanelPlaceHolders.Length)
					{
						newElement.SetGridData(_verticalPanelPlaceHolders[index].RelativePosition,
							_verticalPanelPlaceHolders[index].RelativeScale);
						newElement.SetSelected(index == 2);
						newElement.SetActive(true, true);
					}
					else
					{
						newElement.SetSelected(false);
						newElement.SetActive(false, true);
					}

					_verticalPanelElements.Add(newElement);
					index++;
					yield return null;
				}
			}
			_ready = true;
		}

		public void OnOpen()
		{
			// Opening is refused while the controller exists and is not idle.
			if(RenvetecController.Instance != null && RenvetecController.Instance.ControllerState != RenvetecControllerState.Idle)
			{
				return;
			}

			_ready = false;
			GetComponent<ViewComponent>().FocusIn();
			InitPanels();

			DestroyHorizontalElements();

			foreach (MenuBarPanelContext panel in Context.Panels)
			{
				// A panel is kept only if it has at least one non-null item whose IsVisible
				// delegate is absent or returns true.
				if (panel != null && panel.Items != null &&
				    panel.Items.Any(barItem => barItem != null && (barItem.IsVisible == null || barItem.IsVisible())))
				{
					_panels.Add(panel);	
				}
			}

			// With no visible item in any panel there is nothing to show: the bar stays closed.
			if (_panels.Count == 0)
			{
				OnClose();
				return;
			}

			// The first panel flagged HasFocusOnStart is selected on opening; when none is
			// flagged, panel 0 is selected.
			MenuBarPanelContext defaultPanel = _panels.Where(k => k.HasFocusOnStart).FirstOrDefault();
			if(defaultPanel == null)
			{
				_indexPanel = 0;
			}
			else
			{
				_indexPanel = _panels.IndexOf(defaultPanel);
			}


			UpdateServerAndCollectionText();
			IsVisible = _canvas.enabled = true;

			_showButtons = StartCoroutine(ShowMainPanelButtons());
		}

		/// <summary>
		/// Must run before DestroyHorizontalElements, which iterates _horizontalPanelButtons and
		/// needs the list to be non-null on the first open.
		/// </summary>
		private void InitPanels()
		{
			if(_horizontalPanelButtons == null)
			{
				_horizontalPanelButtons = new List<CrossBarHorizontalElementComponent>();
			}

			_panels = new List<MenuBarPanelContext>();
		}

		private void DestroyHorizontalElements()
		{
			foreach(CrossBarHorizontalElementComponent btn in _horizontalPanelButtons)
			{
				Destroy(btn.gameObject);
			}
			_horizontalPanelButtons.Clear();
		}

		private void DestroyVerticalElements()
		{
			// The list is created lazily here; ShowButtonsForThisPanel calls this method before it
			// adds elements to the list.
			if(_verticalPanelElements == null)
			{
				_verticalPanelElements = new List<CrossBarElementComponent>();
			}

			foreach (CrossBarElementComponent btn in _verticalPanelElements)
			{
				Destroy(btn.gameObject);
			}
			_verticalPanelElements.Clear();
		}

		private void DestroyAllElements()
		{
			DestroyHorizontalElements();
			DestroyVerticalElements();
		}

		/// <summary>
		/// Spawns one horizontal button per kept panel, one per frame and in _panels order, so
		/// button i belongs to panel i; ShowPanel(true) then lays them out.
		/// </summary>
		private IEnumerator ShowMainPanelButtons()
		{
			int index = 0;
			foreach (MenuBarPanelContext ctx in _panels)
			{
				CrossBarHorizontalElementComponent newPanel = Instantiate(_horizontalPanelButtonPrefab, _horizontalPanel).GetComponent<CrossBarHorizontalElementComponent>();
				newPanel.Init(ctx.IconResources, ctx.Title);
				_horizontalPanelButtons.Add(newPanel);

				index++;
				yield return null;
			}

			ShowPanel(true);
		}

		private void UpdateServerAndCollectionText()
		{
			// Shows the configured server name and the last collection alias, refreshed on each
			// open.
			_serverText.text = RenvetecBusiness.Instance.Configuration.ServerName;
			_collectionText.text = RenvetecBusiness.Instance.Configuration.LastCollectionUsedAlias;
		}
	}
}
