/*
 * Awake takes the row descriptions from GetElements, builds one row per element under Content
 * through AddRow, and picks the view's first selection. Each editable element carries a lambda
 * that applies the change to the shared configuration object and persists it through Save. Each
 * button element opens a settings panel from an asset bundle through Open. Rows appear on screen
 * in the order of the GetElements list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.Elements;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Helpers;
using UnityEngine;

namespace Assets.Scripts.Components.Settings
{
    /// <summary>
    /// The settings screen: one row a UiElement, each shown by the Elements view of its type; a
    /// change is stored in the configuration at once, and the buttons open the settings panels.
    /// </summary>
    public class SettingsViewComponent : MonoBehaviour
    {
        /// <summary>
        /// Asset-bundle view paths that Open instantiates under this object.
        /// </summary>
        private const string CacheManagerView = "ContextualViews/Settings/CacheManager";
        private const string RemoteCommandsView = "ContextualViews/Settings/EditCustomRemoteCommands";
        private const string ShareView = "ContextualViews/Settings/AddShareMobile";
        private const string FolderSelectView = "ContextualViews/FolderMobile/FolderSelect";

        public GameObject Content;
        public GameObject HeaderPrefab;
        public GameObject LabelPrefab;
        public GameObject ButtonPrefab;
        public GameObject DropdownPrefab;
        public GameObject SliderPrefab;
        public GameObject TogglePrefab;

        /// <summary>
        /// The same element objects the rows were built from, still held after Awake.
        /// </summary>
        public List<UiElement> Elements { get; private set; }

        /// <summary>
        /// Built on load, so the first row is selected when the view takes the focus.
        /// </summary>
        private void Awake()
        {
            Elements = GetElements();

            GameObject first = null;
            foreach (var element in Elements)
            {
                var row = AddRow(element);
                // Hidden elements still get a row, built but inactive.
                row.SetActive(element.IsVisible());

                // Headers and labels have no ElementComponent, so they give no selectable and
                // never become the first selection.
                var selectable = row.GetComponent<ElementComponent>() == null ? null : row.GetComponent<ElementComponent>().MainSelectable;
                // Only a visible row counts; if no visible row has a selectable, the view's
                // selection stays null.
                if (first == null && selectable != null && element.IsVisible())
                    first = selectable.gameObject;
            }

            GetComponent<ViewComponent>().SelectedElement = first;
        }

        private GameObject AddRow(UiElement element)
        {
            // Header and Label use their own components, and every other type becomes an
            // ElementComponent row; a type not matched below falls back to ButtonPrefab.
            switch (element.Type)
            {
                case UiElementTypes.Header:
                    var header = GUIHelper.Instanciate<HeaderComponent>(HeaderPrefab, Content);
                    header.UiElement = element;
                    return header.gameObject;
                case UiElementTypes.Label:
                    var label = GUIHelper.Instanciate<LabelComponent>(LabelPrefab, Content);
                    label.UiElement = element;
                    return label.gameObject;
                default:
                    var prefab = element.Type == UiElementTypes.Dropdown ? DropdownPrefab
                        : element.Type == UiElementTypes.Slider ? SliderPrefab
                        : element.Type == UiElementTypes.Toggle ? TogglePrefab
                        : ButtonPrefab;
                    // The row reads its element when it starts.
                    var row = GUIHelper.Instanciate<ElementComponent>(prefab, Content);
                    row.UiElement = element;
                    return row.gameObject;
            }
        }

        private List<UiElement> GetElements()
        {
            // Every lambda below captures this one configuration object, so each change is written
            // into it before Save persists it.
            var configuration = RenvetecBusiness.Instance.Configuration;
            // The dropdown maps each SlideshowSpeedEnum name to the key "Settings.SlideshowSpeed"
            // plus that name, preselects the current value's name, and parses the chosen key back
            // into the enum. The overscan slider runs from 0 to 100 and stores a new
            // OverscanConfiguration that holds only Bottom. The list order here is the row order
            // on screen.
            return new List<UiElement>
            {
                new UiElement { Type = UiElementTypes.Header, Caption = LocalizationComponent.TranslateText("Settings.Title") },
                new UiElement { Type = UiElementTypes.Label, Caption = "Media Center " + UnityVersion.Version },
                new DropdownUiElement
                {
                    ID = "SlideshowSpeed", Type = UiElementTypes.Dropdown, Caption = LocalizationComponent.TranslateText("Settings.SlideshowSpeed"),
                    PopupTitle = "Settings.SlideshowSpeed",
                    DropdownValuesDictionary = Enum.GetNames(typeof(SlideshowSpeedEnum)).ToDictionary(k => k, k => (object)("Settings.SlideshowSpeed" + k)),
                    DefaultSelectedKey = configuration.SlideshowSpeed.ToString(),
                    OnValueChangedAction = key => Save(() => configuration.SlideshowSpeed = (SlideshowSpeedEnum)Enum.Parse(typeof(SlideshowSpeedEnum), key)),
                },
                new SliderUiElement
                {
                    ID = "Overscan", Type = UiElementTypes.Slider, Caption = LocalizationComponent.TranslateText("Settings.Overscan"),
                    MinValue = 0, MaxValue = 100, Value = configuration.OverscanConfig == null ? 0 : configuration.OverscanConfig.Bottom,
                    OnValueChanged = value => Save(() => configuration.OverscanConfig = new OverscanConfiguration { Bottom = value }),
                },
                new ToggleUiElement
                {
                    ID = "RepeatVideo", Type = UiElementTypes.Toggle, Caption = LocalizationComponent.TranslateText("Settings.RepeatVideo"),
                    Value = configuration.RepeatVideo,
                    OnValueChanged = value => Save(() => configuration.RepeatVideo = value),
                },
                new UiElement { ID = "Cache", Type = UiElementTypes.Button, Caption = LocalizationComponent.TranslateText("Settings.Cache"), OnClickAction = () => Open<CacheManagerComponent>(CacheManagerView, null) },
                new UiElement { ID = "RemoteCommands", Type = UiElementTypes.Button, Caption = LocalizationComponent.TranslateText("Settings.RemoteCommands"), OnClickAction = () => Open<EditCustomRemoteCommandsComponent>(RemoteCommandsView, null) },
                new UiElement
                {
                    ID = "Share", Type = UiElementTypes.Button, Caption = LocalizationComponent.TranslateText("Settings.Share"),
                    OnClickAction = () => Open<AddShareMobileComponent>(ShareView, popup =>
                    {
                        // Gives the share popup this object's ShareViewComponent as its parent and
                        // the popup's own PopupNoScrollViewComponent as its parent popup.
                        popup.parent = GetComponent<ShareViewComponent>();
                        popup.parentPopup = popup.GetComponent<PopupNoScrollViewComponent>();
                    }),
                },
                new UiElement { ID = "Folders", Type = UiElementTypes.Button, Caption = LocalizationComponent.TranslateText("Settings.Folders"), OnClickAction = () => Open<FolderMobile.FolderSelectComponent>(FolderSelectView, null) },
            };
        }

        /// <summary>
        /// Runs the change before SaveConfiguration so the save includes the new value; a change
        /// that throws is not saved.
        /// </summary>
        private static void Save(Action change)
        {
            change();
            RenvetecBusiness.Instance.SaveConfiguration();
        }

        private void Open<T>(string view, Action<T> onOpened) where T : class
        {
            // The coroutine runs on this object, so it stops if the settings view is destroyed
            // before the panel has loaded.
            StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<T>(view, gameObject, result =>
            {
                // onOpened runs only for a panel that loaded; a null result is ignored without any
                // feedback.
                if (result != null && onOpened != null)
                    onOpened(result);
            }));
        }
    }
}
