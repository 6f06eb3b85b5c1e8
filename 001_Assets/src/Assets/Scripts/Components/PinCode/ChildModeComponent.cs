using Assets.Scripts.Business;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using UnityEngine;

namespace Assets.Scripts.Components.PinCode
{
    /// <summary>
    /// The child mode views (EnableChildMode, DisableChildMode): the code typed in the PIN view
    /// switches child mode on, and becomes the parental code, or off, only with that code. The
    /// menu shown is read again.
    /// </summary>
    [RequireComponent(typeof(SimpleFlexiblePinCodeComponent))]
    public class ChildModeComponent : MonoBehaviour
    {
        /// <summary>
        /// True on the view that switches child mode on.
        /// </summary>
        public bool Enable;

        private void Start()
        {
            GetComponent<SimpleFlexiblePinCodeComponent>().Init(null, Enable ? "ChildMode.EnableTitle" : "ChildMode.DisableTitle",
                Enable ? "ChildMode.EnableBody" : "ChildMode.DisableBody", null, OnCode);
        }

        private void OnCode(string code)
        {
            var pin = GetComponent<SimpleFlexiblePinCodeComponent>();
            var business = RenvetecBusiness.Instance;
            if (!Enable && code != business.Configuration.ParentalControlPinCode)
            {
                NotifierHelper.Show(LocalizationComponent.TranslateText("ChildMode.WrongCode"), NotificationType.Error);
                pin.CodeInput.text = string.Empty;
                return;
            }

            if (Enable)
            {
                business.Configuration.ParentalControlPinCode = code;
            }
            business.IsParentalControlActive = Enable;
            business.SaveConfiguration();
            pin.DestroyThis();

            var menu = RenvetecController.Instance.LastMenuComponent as MenuComponent;
            if (menu != null)
            {
                menu.StartCoroutine(menu.UpdateMenu());
            }
        }
    }
}
