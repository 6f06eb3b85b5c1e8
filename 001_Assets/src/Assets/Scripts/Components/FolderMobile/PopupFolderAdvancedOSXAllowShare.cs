/*
 * Popup shown for sharing a folder on macOS, sized once when it starts to fit small screens.
 * Confirming fires OnConfirm and closes it. The plain close path only destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using Renvetec.Api.Common;
namespace Assets.Scripts.Components.FolderMobile
{
    public class PopupFolderAdvancedOSXAllowShare : MonoBehaviour
    {
        public RectTransform popupRectTransform;
        public UnityEngine.Events.UnityEvent OnConfirm;
        public Folder Folder;	

        private float _width;
        private float _height;
        
        public void Start()
        {
            // Below 500 px of width the popup takes 85% of it; for example a 400 px screen gives
            // 340. The height works the same way with a 350 px limit.
            _width = Screen.width < 500 ? Screen.width * 0.85f : 500;
            _height = Screen.height < 350 ? Screen.height * 0.85f : 350;

            popupRectTransform.sizeDelta = new Vector2(_width, _height);
        }

        public void Update()
        {
        }

        /// <summary>
        /// Listeners receive OnConfirm before the object is destroyed.
        /// </summary>
        public void OnValidatePress()
        {
            OnConfirm.Invoke();
            Destroy(gameObject);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
