/*
 * Popup form that, on submit, hands the email field's text to the share view to start its share
 * request, then destroys the enclosing popup.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Settings
{
    public class AddShareMobileComponent : MonoBehaviour
    {
        public ShareViewComponent parent;
        public PopupNoScrollViewComponent parentPopup;
        public UnityEngine.UI.InputField emailInput;

        public void Start()
        {
        }

        public void OnSubmit()
        {
            parent.MakeShareRequestCoroutine(emailInput.text);
            parentPopup.Destroy();
        }
    }
}
