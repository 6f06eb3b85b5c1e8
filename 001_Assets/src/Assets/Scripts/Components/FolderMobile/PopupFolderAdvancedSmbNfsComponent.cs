/*
 * Popup that asks for a login and password for an SMB or NFS folder. InitTextField pre-fills both
 * fields, decrypting the stored password. Validating copies the entered values into UserResult and
 * PasswordResult before OnConfirm fires, so listeners can read them. Cancelling fires OnCancel
 * before the popup is destroyed.
 */
using Assets.Scripts.Components;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Helpers;
namespace Assets.Scripts.Components.FolderMobile
{
    class PopupFolderAdvancedSmbNfsComponent : MonoBehaviour
    {
        public Text title;
        public Text ErrorText;
        public UnityEngine.Events.UnityEvent OnConfirm;
        public UnityEngine.Events.UnityEvent OnCancel;
        public Button ButtonOk;
        public InputField Login;
        public InputField Password;
        public string Path { get; set; }
        public string UserResult { get; set; }
        public string PasswordResult { get; set; }

        /// <summary>
        /// Both fields reject newline characters.
        /// </summary>
        void Start()
        {
            Login.interactable = true;
            Password.interactable = true;
            Login.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            Password.onValidateInput = InputFieldExtension.ValidateNoNewLine;
        }

        /// <summary>
        /// Call after the popup exists and before the user types. A null user becomes an empty
        /// field, and the password passes through CryptoHelper.Decrypt with the key shown.
        /// </summary>
        public void InitTextField(string user, string password)
        {
            Login.text = user ?? "";
            Password.text = CryptoHelper.Decrypt( password, "ENCRYPTION_KEY_PLACEHOLDER" );
            // Needs a ViewComponent on the same object; setting its SelectedElement moves focus to
            // OK.
            if(!string.IsNullOrEmpty(Login.text)) // if we have a user, we directly select "valider".
            {
                GetComponent<ViewComponent>().SelectedElement = ButtonOk.gameObject;
            }
        }

        public void OnValidatePress()
        {
            UserResult = Login.text;
            PasswordResult = Password.text ;
            if(OnConfirm != null)
            {
                OnConfirm.Invoke();
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Sets the text color of both fields back to white while the user edits them.
        /// </summary>
        public void OnChangeValueinputField()
        {
            Login.textComponent.color = UnityEngine.Color.white ;
            Password.textComponent.color = UnityEngine.Color.white ;
        }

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
