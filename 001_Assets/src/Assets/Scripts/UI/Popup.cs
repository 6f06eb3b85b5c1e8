using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A list of values to pick one from, shown as a popup view of buttons. Keys identify the
    /// values; the values are shown translated.
    /// </summary>
    [Serializable]
    public class Popup
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();
        private string _title;
        private GameObject _view;
        private bool _isOpen;

        /// <summary>
        /// Raised with the key of the value picked.
        /// </summary>
        public event Action<string> SelectedValueChanged;

        /// <summary>
        /// Called when the list is closed without a pick.
        /// </summary>
        public Action OnCancel { get; set; }

        public string SelectedKey { get; private set; }

        public object SelectedValue
        {
            get
            {
                object value;
                return SelectedKey != null && _values.TryGetValue(SelectedKey, out value) ? value : null;
            }
        }

        /// <summary>
        /// When set, shows the translated value picked.
        /// </summary>
        public Text SelectedValueTarget { get; set; }

        public void Fill(Dictionary<string, object> values, string title)
        {
            _values = values == null ? new Dictionary<string, object>() : new Dictionary<string, object>(values);
            _title = title;

            if (SelectedKey != null && !_values.ContainsKey(SelectedKey))
            {
                SelectedKey = null;
            }

            RefreshTarget();
        }

        /// <summary>
        /// Selects the value of that key; with silent, SelectedValueChanged is not raised.
        /// </summary>
        public void SetSelectedKey(string key, bool silent = false)
        {
            if (key == null || !_values.ContainsKey(key))
            {
                return;
            }

            SelectedKey = key;
            RefreshTarget();

            if (!silent && SelectedValueChanged != null)
            {
                SelectedValueChanged(key);
            }
        }

        public void ClearSelectedValueChangedEvent()
        {
            SelectedValueChanged = null;
        }

        /// <summary>
        /// Shows the list over the root canvas; it can be cancelled.
        /// </summary>
        public void Show()
        {
            Show(null, true);
        }

        /// <summary>
        /// Shows the list under the parent (the root canvas when null). Without canCancel only a
        /// pick closes it.
        /// </summary>
        public void Show(GameObject parent, bool canCancel)
        {
            Close();

            if (parent == null && RootController.Instance != null && RootController.Instance.Canvas != null)
            {
                parent = RootController.Instance.Canvas.gameObject;
            }

            _view = new GameObject("Popup");
            if (parent != null)
            {
                _view.transform.SetParent(parent.transform, false);
            }

            _isOpen = true;

            var titleObject = new GameObject("Title");
            titleObject.transform.SetParent(_view.transform, false);
            titleObject.AddComponent<Text>().text = LocalizationComponent.TranslateText(_title);

            GameObject selected = null;
            foreach (var entry in _values.ToList())
            {
                var key = entry.Key;
                var item = new GameObject(key);
                item.transform.SetParent(_view.transform, false);
                var button = item.AddComponent<Button>();

                var label = new GameObject("Text");
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = Translate(entry.Value);

                button.onClick.AddListener(() => Pick(key));

                if (selected == null || key == SelectedKey)
                {
                    selected = item;
                }
            }

            var view = _view.AddComponent<ViewComponent>();
            view.DestroyOnCancel = false;
            view.SelectedElement = selected;
            view.OnCancel.AddListener(() =>
            {
                if (!canCancel)
                {
                    return;
                }

                if (OnCancel != null)
                {
                    OnCancel();
                }

                Close();
            });
            view.FocusIn();
        }

        /// <summary>
        /// Ends once the list is closed, by a pick or a cancel.
        /// </summary>
        public IEnumerator WaitForClose()
        {
            while (_isOpen)
            {
                yield return null;
            }
        }

        private void Pick(string key)
        {
            SelectedKey = key;
            RefreshTarget();
            Close();

            if (SelectedValueChanged != null)
            {
                SelectedValueChanged(key);
            }
        }

        private void Close()
        {
            _isOpen = false;

            if (_view != null)
            {
                var view = _view.GetComponent<ViewComponent>();
                if (view != null)
                {
                    view.FocusOut();
                }

                Object.Destroy(_view);
            }

            _view = null;
        }

        private void RefreshTarget()
        {
            if (SelectedValueTarget != null)
            {
                SelectedValueTarget.text = Translate(SelectedValue);
            }
        }

        private static string Translate(object value)
        {
            return value == null ? string.Empty : LocalizationComponent.TranslateText(value.ToString());
        }
    }
}
