/*
 * Builds a vertical list of buttons from a template, one for each dictionary key, and the values
 * are not read. Fill links each button to its neighbours with explicit up/down navigation and
 * hands the first option to NavigationController. Clicking an option raises OnChoice with its key
 * and destroys the popup, which ends WaitForClose.
 */
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using Assets.Scripts.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.EditMedia
{
    class EditMediaChoicesPopup : MonoBehaviour
    {
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private GameObject _template;
        [SerializeField]
        private Transform _content;

        public event Action<string> OnChoice;
        /// <summary>
        /// Index of the selected option, kept within the option list by clamping.
        /// </summary>
        private int _index;
        private List<GameObject> _options;
        private bool _isDisposed;

        public void Fill(string title, Dictionary<string, TechnicalLogo> data)
        {
            _titleText.text = title;
            _index = 0;

            _options = new List<GameObject>();
            var currentIndex = 0;
            var count = data.Count;
            foreach (var dat in data)
            {
                // Each option is a copy of the template placed under _content.
                var option = Instantiate(_template, _content);
                option.GetComponent<CustomButton>().SetText(dat.Key);

                // In C# each foreach iteration gets its own dat, so every button reports its own
                // key.
                option.GetComponent<CustomButton>().OnClick += (k) => {
                    OnChoice?.Invoke(dat.Key);
                    Destroy(gameObject);
                };

                option.SetActive(true);
                // A new option links up to the previous option, and its down link stays null until
                // a next option is added.
                option.GetComponent<CustomButton>().navigation = new Navigation
                {
                    mode = Navigation.Mode.Explicit,
                    selectOnLeft = null,
                    selectOnRight = null,
                    selectOnDown = null,
                    selectOnUp = (currentIndex > 0) ? _options[currentIndex - 1].GetComponent<CustomButton>() : null
                };
                // Inside the loop this holds for every option after the first; the previous option
                // keeps its up link and gains a down link, so A, B, C give A↓B, B↑A↓C and C↑B.
                if ((currentIndex > 0) && (currentIndex <= count-1))
                { 
                    var prevItem = _options[currentIndex - 1].GetComponent<CustomButton>();
                    prevItem.navigation = new Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnLeft = null,
                        selectOnRight = null,
                        selectOnUp = prevItem.navigation.selectOnUp,
                        selectOnDown = option.GetComponent<CustomButton>()
                    };
                }
                _options.Add(option);
                currentIndex++;
            }
            // Fill expects at least one entry, since Select reads _options[0].
            Select();
        }

        private void EditMediaChoicesPopup_OnSelectDown()
        {
            _index = _index + 1;
            // With three options, moving down from index 2 gives 3, which is clamped back to 2.
            _index = Mathf.Clamp(_index, 0, _options.Count - 1);
            Select();
        }

        private void EditMediaChoicesPopup_OnSelectUp()
        {
            _index = _index - 1;
            // Moving up from index 0 is clamped to 0.
            _index = Mathf.Clamp(_index, 0, _options.Count - 1);
            Select();
        }

        private void Select()
        {
            // Passes this popup's view and the chosen option to the navigation controller.
            NavigationController.Instance.SetCurentlyActive(GetComponent<ViewComponent>(), _options[_index]);
        }

        void OnDestroy()
        {
            _isDisposed = true;
        }

        public IEnumerator WaitForClose()
        {
            while (!_isDisposed)
            {
                yield return null;
            }
        }
    }
}
