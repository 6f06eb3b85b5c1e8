/*
 * Popup that lets the user pick internal storage or a network folder. The choice is written to
 * FolderShareType, and OnConfirm fires before the popup is destroyed, so listeners read the choice
 * from the component. The popup is resized every frame to fit small screens.
 */
using UnityEngine;
using UnityEngine.UI;
using Renvetec.Api.Common;

namespace Assets.Scripts.Components.FolderMobile
{
    class PopupFolderInternalOrNetwork : MonoBehaviour
    {
        public Text title;
        public UnityEngine.Events.UnityEvent OnConfirm;
        public RectTransform popupRectTransform;
        public FolderShareType FolderShareType;

        private float _width;
        private float _height;

        public bool IsFromGtk { get; set; }

        /// <summary>
        /// Below 500 px of width the popup takes 85% of it, and below 350 px of height likewise;
        /// otherwise it stays at 500 by 350.
        /// </summary>
        void Start()
        {
            _width = Screen.width < 500 ? Screen.width * 0.85f : 500;
            _height = Screen.height < 350 ? Screen.height * 0.85f : 350;

            popupRectTransform.sizeDelta = new Vector2(_width, _height);
        }

        void Update()
        {
            _width = Screen.width < 500 ? Screen.width * 0.85f : 500;
            _height = Screen.height < 350 ? Screen.height * 0.85f : 350;

            popupRectTransform.sizeDelta = new Vector2(_width, _height);
        }

        public void OnInternalPress()
        {
            FolderShareType =FolderShareType.LocalStorage;
            if(OnConfirm != null)
            {
                OnConfirm.Invoke();
            }

            Destroy(gameObject);  
        }

        /// <summary>
        /// The network choice becomes FromGtk or FromUnityClient, depending on IsFromGtk, which the
        /// caller must set beforehand.
        /// </summary>
        public void OnExternalPress()
        {
            FolderShareType = IsFromGtk ? FolderShareType.FromGtk : FolderShareType.FromUnityClient ;
            if(OnConfirm != null)
            {
                OnConfirm.Invoke();
            }

            Destroy(gameObject);  
        }

        /// <summary>
        /// Closes the popup without firing OnConfirm, so FolderShareType keeps its earlier value.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
