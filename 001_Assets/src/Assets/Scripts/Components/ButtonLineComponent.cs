/*
 * Lays out one row of a scrolling button grid and fills its slots from the parent menu's current
 * ordering. Init stores the shared references, attaches the actor buttons to the row and spaces
 * them horizontally, then calls SetIndex. SetIndex moves the row to its vertical slot, takes the
 * slice of buttons for that row, and SetPicture gives each slot its button, an atlas texture and
 * any icon sprite already buffered, hiding slots left empty. A row can be moved to another index
 * by calling SetIndex again. For that reason LoadPoster buffers a fetched poster but applies it
 * only if the row still shows the line it was started for.
 */
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components.Stage;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Placé au niveau de chaque ligne d'un scroll menu, il gère
    /// le chargement des bonnes images (et la logique de chargement des vidéos)
    /// </summary>
    public class ButtonLineComponent : MonoBehaviour
    {
        /// <summary>
        /// Supplies the button atlas and the UV rectangle for each model button, and is flagged
        /// dirty after every refresh.
        /// </summary>
        private StageComponent _stage;

        /// <summary>
        /// Source of MenuSettings and of ScrollMenuParent, whose CurrentOrdering decides which
        /// buttons each row shows.
        /// </summary>
        private ScrollRectComponent _parent;

        /// <summary>
        /// Cached in Init because SetPosition writes to it on every SetIndex call.
        /// </summary>
        private RectTransform _rectTransform;

        /// <summary>
        /// Liste des modèles de boutons pour une ligne
        /// </summary>
        public ModelButtonComponent[] ModelButtons;

        /// <summary>
        /// Liste des boutons acteurs (acteur des boutons)
        /// </summary>
        private ActorButtonComponent[] _actorButtons;

        /// <summary>
        /// Numéro représentant de la ligne représentée par ce script dans le scroll menu affiché
        /// </summary>
        public int LineIndex { get; private set; }

        /// <summary>
        /// Gives the row geometry (margins, button size, line spacing) and ColumnNumber, the number
        /// of buttons per row.
        /// </summary>
        private ScrollLayout _scrollLayout;

        /// <summary>
        /// La liste des boutons à afficher pour cette ligne
        /// </summary>
        private Renvetec.Api.Common.Button[] _buttons;

        // Use this for initialization
        public void Init(int index, ScrollLayout scrollLayout, ActorButtonComponent[] actors,
            ModelButtonComponent[] models, ScrollRectComponent parent, StageComponent stage)
        {
            // All references must be stored before SetIndex below, since SetPosition and
            // SetPicture read every one of them.
            _rectTransform = gameObject.GetComponent<RectTransform>();
            _parent = parent;
            _stage = stage;
            _scrollLayout = scrollLayout;

            ModelButtons = models;
            _actorButtons = actors;

            // Initialisation de la position courante
            SetIndex(index);

            // Anchoring and pivoting at the top-left corner makes the negative y from SetPosition
            // move the row down from the top of its parent.
            GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
            GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
            GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);

            for (int i = 0; i < _actorButtons.Length; i++)
            {
                _actorButtons[i].transform.SetParent(gameObject.transform);
                _actorButtons[i].gameObject.name = "ActorButton_" + i;
                var actorRectTransform = _actorButtons[i].GetComponent<RectTransform>();

                actorRectTransform.anchorMin = new Vector2(0f, 0.5f);
                actorRectTransform.anchorMax = new Vector2(0f, 0.5f);
                actorRectTransform.pivot = new Vector2(0.5f, 0.5f);

                actorRectTransform.sizeDelta = new Vector2(_scrollLayout.ButtonWidth, _scrollLayout.ButtonHeight);
                // The pivot is centred, so x points at the middle of each slot: width 100, margin
                // 10, i = 2 gives (110 * 2) + 50 = 270.
                actorRectTransform.anchoredPosition = new Vector2((_scrollLayout.ButtonWidth + _scrollLayout.ButtonHorizontalMargin) * i + _scrollLayout.ButtonWidth / 2, 0f);

                // Ce script étant placé au niveau de chacune des lignes d'un scroll menu
                // Il faut initialiser le ParentMenu des différents boutons acteurs
                _actorButtons[i].ParentMenu = _parent.ScrollMenuParent;
            }
        }

        public void SetIndex(int index)
        {
            LineIndex = index;
            gameObject.name = "Line_" + LineIndex;
            SetPosition();
            // Row index 2 with 4 columns skips 8 buttons and takes items 8 to 11; the last row can
            // hold fewer than ColumnNumber buttons.
            _buttons = _parent.ScrollMenuParent.CurrentOrdering.Skip(index * _scrollLayout.ColumnNumber).Take(_scrollLayout.ColumnNumber).ToArray();
            SetPicture(_buttons);
        }

        private void SetPosition()
        {
            _rectTransform.anchoredPosition = new Vector2(_scrollLayout.LeftMargin, -(_scrollLayout.TopMargin + (_scrollLayout.ButtonHeight + _scrollLayout.Interligne) * LineIndex));
            // Width covers every column plus the gaps between them: 4 buttons of 100 with margin
            // 10 give 400 + 3 * 10 = 430.
            _rectTransform.sizeDelta = new Vector2(_scrollLayout.ButtonWidth * _scrollLayout.ColumnNumber +
                (_scrollLayout.ColumnNumber - 1) * _scrollLayout.ButtonHorizontalMargin, _scrollLayout.ButtonHeight);
        }

        /// <summary>
        /// Walks every actor slot, so ModelButtons must hold at least as many entries as
        /// _actorButtons.
        /// </summary>
        private void SetPicture(Renvetec.Api.Common.Button[] buttons)
        {
            // On affiche les boutons acteurs / modèles
            for (int iButton = 0; iButton < _actorButtons.Length; iButton++)
            {
                _actorButtons[iButton].MenuSettings = _parent.MenuSettings;
                ModelButtons[iButton].MenuSettings = _parent.MenuSettings;

                // Slots past the end of a short last row are hidden, and their model buttons keep
                // their previous values.
                if (iButton < buttons.Length)
                {
                    _actorButtons[iButton].Button = buttons[iButton];
                    _actorButtons[iButton].SetTexture(_stage.ButtonAtlas, _stage.GetUVRectFromModel(ModelButtons[iButton],
                        _actorButtons[iButton].MenuSettings));
                    _actorButtons[iButton].Refresh();
                    _actorButtons[iButton].SetActive(true, false);

                    ModelButtons[iButton].Button = buttons[iButton];
                    ModelButtons[iButton].ParentStage = _stage;
                    if (ModelButtons[iButton].Button.Icon != null)
                    {
                        // Reads a sprite buffered for this icon at the menu's texture size, the
                        // same key LoadPoster uses when it adds a sprite.
                        var buttonSprite = RenvetecController.Instance.GetSpriteFromBuffer(ModelButtons[iButton].Button.Icon,
                            ModelButtons[iButton].MenuSettings.TextureWidth, ModelButtons[iButton].MenuSettings.TextureHeight);
                        ModelButtons[iButton].SetTexture(buttonSprite);
                    }
                    else
                    {
                        ModelButtons[iButton].SetTexture(null);
                    }
                    ModelButtons[iButton].Refresh();
                }
                else
                {
                    _actorButtons[iButton].SetActive(false, false);
                }
            }

            // Marks the stage dirty once, after every slot of the row has been updated.
            _stage.SetDirty(true);
        }

        /// <summary>
        /// targetLine is the row index at the time the load starts; a button with no icon ends the
        /// coroutine at once.
        /// </summary>
        public IEnumerator LoadPoster(ModelButtonComponent buttonComponent, Guid buttonId, int targetLine)
        {
            if (buttonComponent.Button.Icon != null)
            {
                yield return StartCoroutine(Business.RenvetecBusiness.Instance.GetSprite(buttonComponent.Button.Icon,
                    Business.Pictures.PictureTypeEnum.Poster, _parent.MenuSettings.TextureWidth, _parent.MenuSettings.TextureHeight, (result) =>
                    {
                        if (result != null)
                        {
                            // The sprite is buffered even if the row has moved on, so a later
                            // SetPicture for that icon can find it.
                            RenvetecController.Instance.AddSpriteToBuffer(buttonComponent.Button.Icon, result,
                                _parent.MenuSettings.TextureWidth, _parent.MenuSettings.TextureHeight);
                            // Applying the texture only when the index still matches keeps a late
                            // result from landing on a row that now shows other buttons.
                            if (targetLine == LineIndex)
                            {
                                buttonComponent.SetTexture(result);
                                buttonComponent.Refresh();
                            }
                        }
                    }, false));
            }
        }
    }
}
