/*
 * Edit screen for the media held by this object's MenuBarContextHolder. Start fetches the full
 * media record, then ShowValues fills in the duration, rating, edition and air date. Each Edit
 * method opens a popup through the generic Edit coroutine, which loads it under the root canvas,
 * wires it up, waits for it to close, then unregisters it. A saved value is sent to the server by
 * Save, and only on success is it applied to the local Button, the media record and a synopsis
 * showing the same item.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Business.MenuBarOptions;
using Assets.Scripts.Controllers;
using Assets.Scripts.Business;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.MenuBar;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;
using UnityEngine.UI;
using Button = Renvetec.Api.Common.Button;

namespace Assets.Scripts.Components.EditMedia
{
    /// <summary>
    /// The edit view of the selected media (MenuBar.EditSelected, which puts the item in this
    /// view's MenuBarContextHolder): duration, rating, edition and air date, each changed in its
    /// popup. A saved value goes to the server, then to the item and the synopsis showing it.
    /// </summary>
    public class EditMediaComponent : MonoBehaviour
    {
        private const string DurationView = "ContextualViews/EditMedia/DurationPopup";
        private const string NoteView = "ContextualViews/EditMedia/NotePopup";
        private const string ChoicesView = "ContextualViews/EditMedia/EditMediaChoicesPopup";
        private const string DateView = "ContextualViews/EditMedia/DatePopup";

        [SerializeField] private Text _durationText;
        [SerializeField] private Text _ratingText;
        [SerializeField] private Text _editionText;
        [SerializeField] private Text _airedText;

        /// <summary>
        /// Full media record; stays null if the fetch failed, in which case the air date shows
        /// empty.
        /// </summary>
        private Media _media;

        /// <summary>
        /// Re-read on every access, so it always reflects what the holder currently carries.
        /// </summary>
        private Button Selected
        {
            get
            {
                MenuBarContextHolder holder = GetComponent<MenuBarContextHolder>();
                return holder != null ? holder.Source as Button : null;
            }
        }

        private IEnumerator Start()
        {
            if (Selected == null)
                yield break;

            yield return StartCoroutine(RenvetecClient.GetMedia(Selected.Id, result =>
            {
                // Any error or a null result leaves _media null, but the values are still shown
                // from the Button.
                _media = result != null && result.ErrorCode == ErrorCode.None ? result.Media : null;
            }));
            ShowValues();
        }

        private void ShowValues()
        {
            Button button = Selected;
            TimeSpan duration = TimeSpan.FromSeconds(button.Duration ?? 0);
            // Hours include whole days, so 93784 seconds (1 day 2 h 3 min) shows as "26:03";
            // seconds are dropped.
            _durationText.text = string.Format("{0}:{1:D2}", duration.Hours + duration.Days * 24, duration.Minutes);
            _ratingText.text = button.Rating100.ToString();
            // Uses the first edition key whose entry matches the item's value, or empty if none
            // matches.
            _editionText.text = MediaDictionary.AdditionalItemTypeList.Where(k => k.Value.Match(button.AdditionalItem.ToString())).Select(k => k.Key).FirstOrDefault() ?? string.Empty;
            // Aired is stored as DateTime ticks and shown as a short date.
            _airedText.text = _media != null && _media.Aired != null ? new DateTime((long)_media.Aired).ToString("d") : string.Empty;
        }

        public void EditDuration()
        {
            StartCoroutine(Edit<DurationPopupComponent>(DurationView, popup =>
            {
                popup.InitDuration(Selected.Duration ?? 0);
                popup.OnSave += seconds => Save(popup, new EditMediaRequest { Duration = seconds });
            }, popup => popup.WaitForClose(), popup => popup.Unregister()));
        }

        public void EditRating()
        {
            StartCoroutine(Edit<NotePopupComponent>(NoteView, popup =>
            {
                popup.InitNote(Selected.Rating100);
                popup.OnSave += note => Save(popup, new EditMediaRequest { Rating100 = note });
            }, popup => popup.WaitForClose(), popup => popup.Unregister()));
        }

        public void EditEdition()
        {
            StartCoroutine(Edit<EditMediaChoicesPopup>(ChoicesView, popup =>
            {
                popup.Fill(LocalizationComponent.TranslateText("EditMedia.Edition"), MediaDictionary.AdditionalItemTypeList);
                // The popup closes itself after a choice; the logo's value names the edition.
                popup.OnChoice += key => Save(null, new EditMediaRequest
                {
                    AdditionalItem = (AdditionalItemType)Enum.Parse(typeof(AdditionalItemType), MediaDictionary.AdditionalItemTypeList[key].Values[0], true)
                });
            }, popup => popup.WaitForClose(), popup => { }));
        }

        public void EditAired()
        {
            StartCoroutine(Edit<DatePopupComponent>(DateView, popup =>
            {
                popup.SetTitle(LocalizationComponent.TranslateText("EditMedia.Aired"));
                popup.InitDate(_media != null ? _media.Aired : null);
                popup.OnSave += ticks => Save(popup, new EditMediaRequest { Aired = ticks });
            }, popup => popup.WaitForClose(), popup => popup.Unregister()));
        }

        /// <summary>
        /// Opens the popup over the application and, once it is gone, takes its handlers off the
        /// shared key listener.
        /// </summary>
        private IEnumerator Edit<T>(string view, Action<T> init, Func<T, IEnumerator> waitForClose, Action<T> unregister) where T : MonoBehaviour
        {
            // Checked again here because the selection can be gone before the popup loads.
            if (Selected == null)
                yield break;

            T popup = null;
            yield return StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<T>(view, RootController.Instance.Canvas.gameObject, result => { popup = result; }));
            // A view that fails to load ends the edit silently.
            if (popup == null)
                yield break;

            // The handlers must be attached before waiting, or a save made during the wait would
            // be lost.
            init(popup);
            yield return StartCoroutine(waitForClose(popup));
            unregister(popup);
        }

        private void Save(MonoBehaviour popup, EditMediaRequest request)
        {
            // The popup is destroyed before the request is sent, which ends its WaitForClose; the
            // choices popup passes null because it closes itself.
            if (popup != null)
                Destroy(popup.gameObject);

            // Captured now, so the reply is applied to this item even if the selection changes
            // before the server answers.
            Button button = Selected;
            StartCoroutine(MenuBarClient.EditMedia(button.Id, request, result =>
            {
                if (result == null || result.ErrorCode != ErrorCode.None)
                {
                    // On failure nothing local changes, so the displayed values stay as they were.
                    NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ActionFailed"), NotificationType.Error);
                    return;
                }

                Apply(button, request);
                ShowValues();
            }));
        }

        /// <summary>
        /// The saved values on the item, and on the synopsis when it shows this item.
        /// </summary>
        private void Apply(Button button, EditMediaRequest request)
        {
            // Duration and edition are only updated on the Button, and the air date only on
            // _media; the rating goes to both.
            if (request.Duration != null) button.Duration = request.Duration;
            if (request.Rating100 != null) button.Rating100 = (int)request.Rating100;
            if (request.AdditionalItem != null) button.AdditionalItem = (AdditionalItemType)request.AdditionalItem;
            if (_media != null)
            {
                if (request.Rating100 != null) _media.Rating100 = (int)request.Rating100;
                if (request.Aired != null) _media.Aired = request.Aired;
            }

            var synopsis = RenvetecController.Instance != null ? RenvetecController.Instance.CurrentSynopsis : null;
            // Matched by Id, so a synopsis showing a different item is left alone.
            if (synopsis != null && synopsis.Button != null && synopsis.Button.Id == button.Id)
            {
                synopsis.Button.FillFrom(button);
                synopsis.Refresh(_media);
            }
        }
    }
}
