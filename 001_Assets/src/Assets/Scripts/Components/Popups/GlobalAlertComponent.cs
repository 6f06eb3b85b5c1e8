using System.Collections;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.NavigationHelpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// Shows a message published for every player. Once it is closed its index is stored, so
    /// the same message is not shown again.
    /// </summary>
    [RequireComponent(typeof(ViewComponent))]
    public class GlobalAlertComponent : MonoBehaviour
    {
        public Text Message;
        public Button OkButton;
        public Text OkLabel;

        private int _index;
        private bool _isClosed;

        private void Awake()
        {
            OkButton.onClick.AddListener(Close);

            var view = GetComponent<ViewComponent>();
            view.DestroyOnCancel = false;
            view.OnCancel.AddListener(Close);
        }

        /// <summary>
        /// The text is the whole message as published: its first line, the "#GlobalAlert&lt;N&gt;"
        /// tag, is not shown.
        /// </summary>
        public void Prepare(string text, int index)
        {
            _index = index;

            var lines = (text ?? string.Empty).Replace("\r", string.Empty).Split('\n');
            Message.text = string.Join("\n", lines.Skip(1)).Trim();
            OkLabel.text = LocalizationComponent.TranslateText("Button.Ok");

            var view = GetComponent<ViewComponent>();
            view.SelectedElement = OkButton.gameObject;
            view.FocusIn();
        }

        public IEnumerator WaitForClose()
        {
            while (!_isClosed)
            {
                yield return null;
            }
        }

        private void Close()
        {
            if (_isClosed)
            {
                return;
            }

            _isClosed = true;

            var configuration = RenvetecBusiness.Instance.Configuration;
            if (_index > configuration.LastGlobalAlertIndex)
            {
                configuration.LastGlobalAlertIndex = _index;
                RenvetecBusiness.Instance.SaveConfiguration();
            }

            GetComponent<ViewComponent>().FocusOut();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            _isClosed = true;
        }
    }
}
