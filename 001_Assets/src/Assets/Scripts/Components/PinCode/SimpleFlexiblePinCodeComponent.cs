/*
 * Popup asking for a code, with a translated title and body and a row of answer buttons built at
 * runtime. Init stores the close and code actions and creates one button per answer; ending an
 * edit of the field submits the trimmed code. A cancel on the view calls the close action, and
 * only when none is given does the popup destroy itself.
 */
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Models.Popups;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Components.PinCode
{
    /// <summary>
    /// Asks for a code: submitting the field hands the code over, the answers run their actions,
    /// a cancel runs the close action.
    /// </summary>
    [RequireComponent(typeof(ViewComponent))]
    public class SimpleFlexiblePinCodeComponent : MonoBehaviour
    {
        public Text Title;
        public Text Body;
        public InputField CodeInput;
        public GameObject Answers;

        private UnityAction _onClose;
        private UnityAction<string> _onCode;

        private void Awake()
        {
            CodeInput.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            // Fires whenever editing of the field ends, not only on a confirming key.
            CodeInput.onEndEdit.AddListener(Submit);

            var view = GetComponent<ViewComponent>();
            view.DestroyOnCancel = false;
            // With DestroyOnCancel off, the cancel is handled by Close, which lets the caller
            // decide.
            view.OnCancel.AddListener(Close);
        }

        public void Init(SimpleFlexibleAnswerModel[] answers, string title, string body, UnityAction onClose, UnityAction<string> onCode)
        {
            _onClose = onClose;
            _onCode = onCode;

            Title.text = LocalizationComponent.TranslateText(title);
            Body.text = LocalizationComponent.TranslateText(body);
            CodeInput.text = string.Empty;

            // A null answers array counts as no answers.
            foreach (var answer in answers ?? new SimpleFlexibleAnswerModel[0])
            {
                // Each button's closure uses its own copy of the answer.
                var model = answer;
                var item = new GameObject("Answer");
                item.transform.SetParent(Answers.transform, false);
                var button = item.AddComponent<Button>();

                var label = new GameObject("Text");
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = LocalizationComponent.TranslateText(model.AnswerValue);

                button.onClick.AddListener(() =>
                {
                    if (model.OnSelected != null)
                    {
                        model.OnSelected();
                    }

                    // The popup is destroyed after the answer's action, so the action still runs
                    // while the popup exists.
                    if (model.DestroyOnSelect)
                    {
                        DestroyThis();
                    }
                });
            }

            var view = GetComponent<ViewComponent>();
            view.SelectedElement = CodeInput.gameObject;
            view.FocusIn();
        }

        public void DestroyThis()
        {
            GetComponent<ViewComponent>().FocusOut();
            Destroy(gameObject);
        }

        private void Submit(string code)
        {
            // Blank codes are ignored and the popup stays open.
            if (string.IsNullOrWhiteSpace(code) || _onCode == null)
            {
                return;
            }

            _onCode(code.Trim());
        }

        private void Close()
        {
            // A close action replaces the default: the popup stays unless that action destroys it.
            if (_onClose != null)
            {
                _onClose();
                return;
            }

            DestroyThis();
        }
    }
}
