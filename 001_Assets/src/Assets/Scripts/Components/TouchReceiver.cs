/*
 * Gives a UI object an invisible image that stretches over its parent and acts as a raycast
 * target, and exposes touch callbacks plus a focus check. Init runs once, from Start or from a
 * subclass. ReceiveRaycasts works before or after Init.
 */
using System;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    public class TouchReceiver : MonoBehaviour
    {
        public Action<Touch> OnTouchBegin;
        public Action<Touch> OnTouchEnd;
        public Action<Touch> OnTouchStationary;
        public Action<Touch> onTouchCancelled;
        public Action<Touch> OnFingerOut;
        public Action<Touch> OnTouchMove;

        public bool StopRaycast;

        public ViewComponent ParentView;
        public Func<bool> HasFocus;

        public GameObject Collider { get; private set; }
        private Image _colliderImage;

        /// <summary>
        /// Stored so that a ReceiveRaycasts call made before Init still applies when the image is
        /// created.
        /// </summary>
        private bool _receiveRaycasts = true;

        private void Start()
        {
            Init();
        }

        private bool _isInit = false;
        protected void Init()
        {
            if (_isInit) return;

            // When no focus check is assigned, the default asks NavigationController about
            // ParentView.
            if(HasFocus == null)
                HasFocus = () => NavigationController.Instance.HasFocus(ParentView);
            
            Collider = GUIHelper.Instanciate(gameObject);
            // As first sibling it is drawn behind the other children, which stay on top for
            // raycasts.
            Collider.transform.SetAsFirstSibling();
            Collider.name = "Touch Collider";
            _colliderImage = Collider.AddComponent<Image>();
            _colliderImage.color = new Color(1f, 1f, 1f, 0f);
            _colliderImage.raycastTarget = _receiveRaycasts;

            var rt = Collider.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector3.zero;
            // Zero offset and size, with anchors from 0 to 1, stretch it to fill its parent.
            rt.sizeDelta = Vector2.zero;

            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;

            rt.pivot = new Vector2(0.5f, 0.5f);

            // Kept out of the layout group so it is not arranged among the other children.
            if (gameObject.GetComponent<LayoutGroup>())
                Collider.AddComponent<LayoutElement>().ignoreLayout = true;

            Collider.tag = "Collider";

            _isInit = true;
        }

        public void ReceiveRaycasts(bool enable)
        {
            _receiveRaycasts = enable;
            if (_isInit)
            {
                _colliderImage.raycastTarget = _receiveRaycasts;
            }
        }
    }
}
