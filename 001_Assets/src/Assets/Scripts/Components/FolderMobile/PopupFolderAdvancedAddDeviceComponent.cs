/*
 * Popup for adding a network device by hand. The user enters an address and a shared folder, and
 * OK saves them as a credential keyed by the address in upper case. If the address is blank or
 * saving throws, an error message is shown and the popup stays open. On success OnConfirm fires
 * and the popup closes. The cancel path fires OnCancel before it closes.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.FolderMobile
{
    class PopupFolderAdvancedAddDeviceComponent : MonoBehaviour
    {
        public Text title;
        public Text ErrorText;

        public UnityEngine.Events.UnityEvent OnConfirm;
        public UnityEngine.Events.UnityEvent OnCancel;
        
        public InputField Ip;
        public InputField SharedFolder;

        /// <summary>
        /// Both fields reject newline characters, so the address and folder stay on one line.
        /// </summary>
        void Start()
        {
            Ip.interactable = true;
            Ip.onValidateInput = InputFieldExtension.ValidateNoNewLine;

            SharedFolder.interactable = true;
            SharedFolder.onValidateInput = InputFieldExtension.ValidateNoNewLine;
        }

        public void OnPressOK()
        {
            // The check ignores surrounding spaces, but the key used below is the untrimmed text
            // in upper case; for example "nas1" becomes "NAS1".
            if ( string.IsNullOrEmpty (Ip.text.Trim ()) )
            {
                ErrorText.text = LocalizationComponent.TranslateText ("PopupFolderAdvanced.ErrorAddDevice");
                ErrorText.gameObject.SetActive(true);
                return;
            }

            try
            {
                // An existing credential for the address is updated in place and marked as entered
                // by hand; otherwise a new one is created with the same flags and added.
                Credential cred = RenvetecBusiness.Instance.Configuration.GetCredential( Ip.text.ToUpper() ) ;
                if ( cred != null )
                {
                    cred.IsHostNameManual = true;
                    cred.SharedFolder = SharedFolder.text;
                }
                else
                {
                    cred = new Credential() { IsHostNameManual = true, SharedFolder = SharedFolder.text };
                    RenvetecBusiness.Instance.Configuration.AddCredentials( Ip.text.ToUpper(), cred );
                }

                RenvetecBusiness.Instance.SaveConfiguration(); 
            }
            catch
            {
                ErrorText.text = LocalizationComponent.TranslateText ("PopupFolderAdvanced.ErrorAddDevice");
                ErrorText.gameObject.SetActive(true);
                return;
            }

            if(OnConfirm != null)
            {
                OnConfirm.Invoke();
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Sets the address text color back to white while the user edits it.
        /// </summary>
        public void OnChangeValueinputField()
        {
            Ip.textComponent.color = UnityEngine.Color.white;
        }

        /// <summary>
        /// Cancel path: listeners learn of the cancel through OnCancel before the popup is
        /// destroyed.
        /// </summary>
        public void Destroy()
        {
            if(OnCancel != null)
            {
                OnCancel.Invoke();
            }
            
            Destroy(gameObject);
        } 
    }
}
