/*
 * Holds the menu bar's open context and the actions its items call. Most item actions share one
 * pattern. They read the selected Button from Context.Source, close the bar, and return when there
 * is no Button. They then start a coroutine, which calls MenuBarClient directly, after a confirm
 * box or text input popup, or through the image picker. Server answers come back to
 * OnLibraryChanged, or OnLibraryDeleted for media, which warns on failure and reloads the current
 * menu on success. The filter and toggle actions change the last menu or the configuration in
 * place instead. Dialogs and views are loaded from asset bundles onto the root canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Business.MenuBarOptions;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.UpdateHelpers;
using Assets.Scripts.Models.MenuBar;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;
using Button = Renvetec.Api.Common.Button;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The application's menu bar (RootController.MenuBar). The bar itself is drawn by a subclass;
    /// this holds the opened context and the actions its items call, each on the context's source.
    /// </summary>
    public abstract class AbstractContextualBarComponent : MonoBehaviour
    {
        private const string ConfirmBoxView = "ContextualViews/PopupWindows/SimpleConfirmBox";
        private const string InputBoxView = "ContextualViews/PopupWindows/SimpleInputFieldPopup";
        private const string ImagePickerView = "ContextualViews/PopupWindows/ImagePicker";

        /// <summary>
        /// Set by whoever opens the bar. Disconnect and SwapServer set it to null.
        /// </summary>
        public MenuBarContext Context { get; set; }

        private bool _isVisible;
        private bool _cancelHooked;

        public bool IsVisible
        {
            get { return _isVisible; }
            // Every set tries to hook Cancel. HookCancel runs only once, so setting the value
            // again is harmless.
            set
            {
                _isVisible = value;
                HookCancel();
            }
        }

        public abstract void Toogle(MenuBarContextHolder ctxHolder = null, bool contextualOnly = false);

        public abstract void OnClose(bool forceClose = false);

        public abstract void Reset();

        /// <summary>
        /// Calls OnClose only while the bar is visible, so the actions can all call Close without
        /// checking first.
        /// </summary>
        public void Close()
        {
            if (IsVisible)
            {
                OnClose();
            }
        }

        /// <summary>
        /// The item the bar acts on when it is a library button (tile, synopsis, showcase tile).
        /// </summary>
        private Button SelectedButton
        {
            get { return Context != null ? Context.Source as Button : null; }
        }

        #region Library items

        public void SeenSelected()
        {
            ChangeSeenState(SeenState.Seen);
        }

        public void UnseenSelected()
        {
            ChangeSeenState(SeenState.Unseen);
        }

        private void ChangeSeenState(SeenState state)
        {
            // The item is read before Close, so the action keeps its Button whatever OnClose does
            // to the bar.
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            StartCoroutine(RenvetecController.Instance.ChangeSeenStateCoroutine(button, state));
        }

        /// <summary>
        /// Deletes the selected group or media after a confirmation.
        /// </summary>
        public void DeleteSelected()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            // A CustomGroup gets the group title and DeleteGroup; anything else gets DeleteMedia
            // with OnLibraryDeleted. Both client enumerators are built here, before the
            // confirmation, so their keys are stamped now.
            bool isGroup = button.Type == ButtonType.CustomGroup;
            StartCoroutine(ConfirmThenRun(
                isGroup ? "Groups.DeleteGroup" : "ContextMenu.Delete",
                button.Text,
                isGroup ? MenuBarClient.DeleteGroup(button.Id, OnLibraryChanged) : MenuBarClient.DeleteMedia(button.Id, OnLibraryDeleted)));
        }

        public void DeletefromGroup()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            StartCoroutine(MenuBarClient.DeleteFromGroup(button.Id, OnLibraryChanged));
        }

        public void GroupSelected()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            // The input starts empty; a trimmed non-empty name groups the item under it.
            StartCoroutine(AskTextThenRun("Groups.GroupItem", string.Empty,
                name => MenuBarClient.GroupItem(button.Id, name, OnLibraryChanged)));
        }

        public void UpdateGroup()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            // The current group name is offered as the placeholder for the new name.
            StartCoroutine(AskTextThenRun("Groups.RenameGroup", button.Text,
                name => MenuBarClient.RenameGroup(button.Id, name, OnLibraryChanged)));
        }

        public void SetThisAsGroupPicture()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            StartCoroutine(MenuBarClient.SetThisAsGroupPicture(button.Id, OnLibraryChanged));
        }

        public void SetPictureFromSagaSelected()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            StartCoroutine(MenuBarClient.SetPictureFromSaga(button.Id, OnLibraryChanged));
        }

        public void DeletePersonalSoundtrackForSelected()
        {
            Button button = SelectedButton;
            Close();
            // Without a soundtrack id there is nothing to delete, so no request is made.
            if (button == null || string.IsNullOrEmpty(button.PersonalSoundtrackId))
                return;

            StartCoroutine(MenuBarClient.DeletePersonalSoundtrack(button.Id, button.PersonalSoundtrackId, OnLibraryChanged));
        }

        public void EditSelected()
        {
            // The edit view finds the item through the MenuBarContextHolder that OpenView adds.
            OpenViewOnSelected("ContextualViews/EditMedia/EditMedia");
        }

        /// <summary>
        /// The pictures the server holds for the item, in the image picker; the one picked
        /// becomes the item's picture.
        /// </summary>
        public void SetPictureSelected()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            StartCoroutine(PickPicture(button));
        }

        /// <summary>
        /// Renames the selected category.
        /// </summary>
        public void EditCategory()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            StartCoroutine(AskTextThenRun("CustomCategory.EditCategory", button.Text,
                name => MenuBarClient.EditCategory(button.Id, name, OnLibraryChanged)));
        }

        /// <summary>
        /// The item's categories, typed as names separated by commas.
        /// </summary>
        public void EditCategoryLinks()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            // "Action, , Drama " is sent as ["Action", "Drama"]; a text of only commas sends an
            // empty array.
            StartCoroutine(AskTextThenRun("ContextMenu.EditCategoryLinks", string.Empty,
                names => MenuBarClient.EditCategoryLinks(button.Id, names.Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).ToArray(), OnLibraryChanged)));
        }

        public void DownloadSubtitleSelected()
        {
            OpenViewOnSelected("ContextualViews/Subtitles/DownloadSubtitles");
        }

        /// <summary>
        /// The bonus videos of the selected title: its bonus category on the media server.
        /// </summary>
        public void ShowYoutubeBonus()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            // Opens a new Button with the same Id and Text but the BonusCategory type, so the
            // media view lists its bonus category.
            RenvetecController.Instance.ShowMedia(new Button { Id = button.Id, Type = ButtonType.BonusCategory, Text = button.Text });
        }

        /// <summary>
        /// Asks the server to identify the selected media again.
        /// </summary>
        public void StartScas()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            // Uses the Rescrap request for the selected media's Id.
            StartCoroutine(MenuBarClient.Rescrap(button.Id, OnLibraryChanged));
        }

        #endregion

        #region Showcase modules

        public void DisableModule()
        {
            // Module actions act on the module selected in the showcase menu, not on Context. The
            // result is null when no showcase menu exists.
            ShowcaseModuleComponent module = SelectedModule();
            Close();
            if (module == null)
                return;

            StartCoroutine(MenuBarClient.DisableModule(module.Id, OnLibraryChanged));
        }

        /// <summary>
        /// Unlike the other module actions, this one uses the selected Button's Id.
        /// </summary>
        public void DeleteFromNextModule()
        {
            Button button = SelectedButton;
            Close();
            if (button == null)
                return;

            StartCoroutine(MenuBarClient.DeleteFromNextModule(button.Id, OnLibraryChanged));
        }

        public void SelectShowcasedModule()
        {
            ShowcaseModuleComponent module = SelectedModule();
            Close();
            if (module == null)
                return;

            StartCoroutine(MenuBarClient.SelectShowcasedModule(module.Id, OnLibraryChanged));
        }

        private static ShowcaseModuleComponent SelectedModule()
        {
            return ShowcaseMenuComponent.Instance != null ? ShowcaseMenuComponent.Instance.SelectedModule() : null;
        }

        #endregion

        #region Filters and toggles

        public bool IsSeenOn()
        {
            // With no current menu, both filters read as off.
            AbstractMenuComponent menu = RenvetecController.Instance.LastMenuComponent;
            return menu != null && menu.SeenFilter;
        }

        public bool IsUnSeenOn()
        {
            AbstractMenuComponent menu = RenvetecController.Instance.LastMenuComponent;
            return menu != null && menu.UnseenFilter;
        }

        public void SeenValueChanged(bool value)
        {
            AbstractMenuComponent menu = RenvetecController.Instance.LastMenuComponent;
            // Reloading happens only when the value really changes, so a toggle that reports the
            // state it already has does not reload the menu.
            if (menu == null || menu.SeenFilter == value)
                return;

            menu.SeenFilter = value;
            menu.Reload();
        }

        public void UnseenValueChanged(bool value)
        {
            AbstractMenuComponent menu = RenvetecController.Instance.LastMenuComponent;
            if (menu == null || menu.UnseenFilter == value)
                return;

            menu.UnseenFilter = value;
            menu.Reload();
        }

        public void ShowSortOptions()
        {
            Close();
            RenvetecController.Instance.SortComponent.Popup.Show();
        }

        public bool AutoUseFourCC()
        {
            // Reads and writes the configuration directly, with no null check; the change is saved
            // at once.
            return RenvetecBusiness.Instance.Configuration.AutoUseFourCC;
        }

        public void ToggleAutoUseFourCCChanged(bool value)
        {
            RenvetecBusiness.Instance.Configuration.AutoUseFourCC = value;
            RenvetecBusiness.Instance.SaveConfiguration();
        }

        public bool IsAnimatedBackgroundEnabled()
        {
            Button button = SelectedButton;
            return button != null && button.IsAnimatedBackgroundEnabled;
        }

        /// <summary>
        /// Applies at once to the synopsis showing this item.
        /// </summary>
        public void IsAnimatedBackgroundEnabledValueChanged(bool value)
        {
            Button button = SelectedButton;
            if (button == null || button.IsAnimatedBackgroundEnabled == value)
                return;

            // Changes only the Button object in memory; no request is sent to the server.
            button.IsAnimatedBackgroundEnabled = value;

            var synopsis = RenvetecController.Instance.CurrentSynopsis;
            // Refreshes only when the synopsis shows this same Button; other views pick up the
            // flag when they are next drawn.
            if (synopsis != null && synopsis.Button == button)
            {
                synopsis.RefreshBackground();
            }
        }

        #endregion

        #region Application

        public void ShowSettings()
        {
            Close();
            StartCoroutine(RenvetecController.Instance.ShowSettingsCoroutine(null));
        }

        public void EnableChildMode()
        {
            // The PIN code views get a null source because they act on the application, not on an
            // item.
            OpenView("ContextualViews/PinCode/EnableChildMode", null);
        }

        public void DisableChildMode()
        {
            OpenView("ContextualViews/PinCode/DisableChildMode", null);
        }

        public void UpdateZmc()
        {
            Close();
            var updateHelper = UpdateHelperFactory.Create();
            // The update check is parented to the root canvas and gets false as its second
            // argument.
            StartCoroutine(updateHelper.CheckUpdateCoroutine(RootController.Instance.Canvas.gameObject, false));
        }

        /// <summary>
        /// Goes back to the sign-in of the media center; nothing of this session is kept.
        /// </summary>
        public void Disconnect()
        {
            Close();
            Context = null;
            RootController.Instance.InstanciateRenvetecMediaCenterController();
        }

        /// <summary>
        /// Forgets the collection in use, so the sign-in asks for one again.
        /// </summary>
        public void SwapServer()
        {
            Close();
            Context = null;
            // The field is cleared and saved before the controller is rebuilt.
            RenvetecBusiness.Instance.Configuration.LastCollectionUsed = null;
            RenvetecBusiness.Instance.SaveConfiguration();
            RootController.Instance.InstanciateRenvetecMediaCenterController();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Cancel on the bar's view closes the bar; the view itself stays. It closes the next
        /// frame, so the view getting the focus back does not take the same Escape.
        /// </summary>
        private void HookCancel()
        {
            // The flag is set only after a successful hook. A bar without a ViewComponent tries
            // again on the next IsVisible set, and a listener is never added twice.
            if (_cancelHooked)
                return;

            ViewComponent view = GetComponent<ViewComponent>();
            if (view == null)
                return;

            view.DestroyOnCancel = false;
            if (view.OnCancel == null)
                view.OnCancel = new UnityEngine.Events.UnityEvent();
            view.OnCancel.AddListener(() => StartCoroutine(CloseNextFrame()));
            _cancelHooked = true;
        }

        private IEnumerator CloseNextFrame()
        {
            yield return null;
            Close();
        }

        private void OpenViewOnSelected(string view)
        {
            // With nothing selected, the bar just closes and no view opens.
            Button button = SelectedButton;
            if (button == null)
            {
                Close();
                return;
            }

            OpenView(view, button);
        }

        /// <summary>
        /// Loads the view over the application; it finds the item it works on in its
        /// MenuBarContextHolder.
        /// </summary>
        private void OpenView(string view, object source)
        {
            Close();
            StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<MonoBehaviour>(view, RootController.Instance.Canvas.gameObject, result =>
            {
                if (result == null)
                    return;

                // The holder is added after the view loads; a view that fails to load gets
                // nothing.
                MenuBarContextHolder holder = result.gameObject.AddComponent<MenuBarContextHolder>();
                holder.Source = source;
            }));
        }

        private IEnumerator ConfirmThenRun(string titleKey, string itemName, IEnumerator action)
        {
            SimpleConfirmPopup confirm = null;
            // Waits until the popup has loaded; if it fails to load, nothing runs.
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleConfirmPopup>(ConfirmBoxView, RootController.Instance.Canvas.gameObject, result => { confirm = result; }));

            if (confirm == null)
                yield break;

            bool accepted = false;
            confirm.Title.text = LocalizationComponent.TranslateText(titleKey);
            confirm.Disclaimer.text = itemName;
            confirm.OnYes = () => { accepted = true; };
            confirm.Refresh();
            // The action runs only if OnYes fired before the box closed; closing it any other way
            // skips the action.
            yield return StartCoroutine(confirm.WaitForClose());

            if (accepted)
            {
                yield return StartCoroutine(action);
            }
        }

        private IEnumerator PickPicture(Button button)
        {
            GetPicturesResult pictures = null;
            yield return StartCoroutine(MenuBarClient.GetPictures(button.Id, result => { pictures = result; }));
            // A failed or missing answer goes to OnLibraryChanged, which shows the failure notice.
            // A success with no list reloads the menu and shows no picker.
            if (!IsSuccess(pictures) || pictures.Pictures == null)
            {
                OnLibraryChanged(pictures);
                yield break;
            }

            ImagePickerComponent picker = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<ImagePickerComponent>(ImagePickerView, RootController.Instance.Canvas.gameObject, result => { picker = result; }));
            if (picker == null)
                yield break;

            var elements = new List<ImagePickerElement>();
            foreach (string picture in pictures.Pictures)
            {
                Sprite sprite = null;
                // Thumbnails load one after another at 200 by 300 as posters. A picture whose
                // sprite fails still appears, with no texture.
                yield return StartCoroutine(RenvetecBusiness.Instance.GetSprite(picture, PictureTypeEnum.Poster, 200, 300, result => { sprite = result; }));
                elements.Add(new ImagePickerElement { Id = picture, IconName = picture, Name = picture, Texture = sprite != null ? sprite.texture : null });
            }

            string picked = null;
            picker.OnPicked += element => { picked = element.Id; };
            picker.Show(elements);
            // Cancel destroys the picker.
            while (picked == null && picker != null)
                yield return null;

            // A picker still open after a pick is destroyed here. The picture is set only when one
            // was picked.
            if (picker != null)
                Destroy(picker.gameObject);
            if (picked != null)
                yield return StartCoroutine(MenuBarClient.SetPicture(button.Id, picked, OnLibraryChanged));
        }

        private IEnumerator AskTextThenRun(string titleKey, string placeholder, Func<string, IEnumerator> action)
        {
            SimpleInputFieldPopupComponent input = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleInputFieldPopupComponent>(InputBoxView, RootController.Instance.Canvas.gameObject, result => { input = result; }));

            if (input == null)
                yield break;

            string text = null;
            input.SetTitle(LocalizationComponent.TranslateText(titleKey));
            input.SetPlaceholder(placeholder);
            input.OnValidate += value => { text = value; };
            input.Select();
            yield return StartCoroutine(input.WaitForClose());

            // Blank or whitespace-only input runs nothing; otherwise the action gets the trimmed
            // text, so "  Films " becomes "Films".
            if (!string.IsNullOrEmpty(text) && text.Trim().Length > 0)
            {
                yield return StartCoroutine(action(text.Trim()));
            }
        }

        /// <summary>
        /// A deleted item must not stay on screen: its synopsis is left first.
        /// </summary>
        private void OnLibraryDeleted(ErrorCodeResult result)
        {
            // Goes back only on success and only when a synopsis is open, before the menu reload.
            if (IsSuccess(result) && RenvetecController.Instance.CurrentSynopsis != null)
            {
                RenvetecController.Instance.GoToPreviousMenu();
            }

            OnLibraryChanged(result);
        }

        /// <summary>
        /// Tells the user, and on success reloads the menu in use from the server.
        /// </summary>
        private void OnLibraryChanged(ErrorCodeResult result)
        {
            if (!IsSuccess(result))
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ActionFailed"), NotificationType.Error);
                return;
            }

            AbstractMenuComponent last = RenvetecController.Instance.LastMenuComponent;
            // Only a last menu with a MenuComponent is reloaded. Other menus keep their old items
            // until they reload themselves.
            MenuComponent menu = last != null ? last.GetComponent<MenuComponent>() : null;
            if (menu != null)
            {
                StartCoroutine(menu.UpdateMenu());
            }
        }

        private static bool IsSuccess(ErrorCodeResult result)
        {
            // A null result means no server address or no answer, and counts as failure; only
            // ErrorCode.None counts as success.
            return result != null && result.ErrorCode == ErrorCode.None;
        }

        #endregion
    }
}
