/*
 * Token entry dialog that reports the user's choice through events and then removes itself:
 * submitting or changing account raises the matching event and destroys the GameObject, whose
 * teardown then raises the destroy event, so listeners receive the choice first and the destroy
 * notice after.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Settings
{
    public class AddTokenComponent : MonoBehaviour
    {
        public Text AccountTarget;
        public Text TitleText;
        public Text ErrorMessageText;
        public InputField TokenInput;
        public GameObject ChangeAccountButton;

        public event Action OnSubmitEvent;
        public event Action OnChangeAccountEvent;
        public event Action OnDestroyEvent;

        public void Start()
        {
            // Each typed character is passed through InputFieldExtension.ValidateNoNewLine before
            // it reaches the field.
            TokenInput.onValidateInput = InputFieldExtension.ValidateNoNewLine;
        }

        public void OnDestroy()
        {
            if (OnDestroyEvent != null)
            {
                OnDestroyEvent();
            }
        }

        public void SetMailTarget(string mail)
        {
            // The translated template receives the address as its first format argument.
            AccountTarget.text = string.Format(LocalizationComponent.TranslateText("Token.CurrentMail"), mail);
        }

        public void OnSubmit()
        {
            if (OnSubmitEvent != null)
            {
                OnSubmitEvent();
            }
            UnityEngine.Object.Destroy(gameObject);
        }

        public void OnChangeAccount()
        {
            if (OnChangeAccountEvent != null)
            {
                OnChangeAccountEvent();
            }
            UnityEngine.Object.Destroy(gameObject);
        }

        public void DisableChangeAccountButton()
        {
            ChangeAccountButton.SetActive(false);
        }

        public void SetTitle(string text)
        {
            // Expects a localization key, not display text.
            TitleText.text = LocalizationComponent.TranslateText(text);
        }
    }
}
