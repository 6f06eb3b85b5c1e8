/*
 * Blinks a warning message while the internet connection is down. Each Update runs the blink cycle
 * when the app is not read-only, the first ping has been done and the configuration is not
 * offline, as long as no menu view is active or the cloud flag is set. In every other case Update
 * fades the group out to 0. The cycle holds for StillTime at each end and moves alpha by
 * blinkSpeed per second in between, keeping the object last among its siblings so it draws on top.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.StatusMessage
{
    // Cette classe permet de crÃ©er une notification sous forme de texte qui apparaitra sur une surface de texte prÃ©dÃ©finie

    public class NoInternetWarnerComponent : MonoBehaviour
    {
        public float blinkSpeed = 0.5f;
        public float StillTime = 0.5f;
        public float MaxAlpha = 1f;
        public CanvasGroup CanvasGroup;
        public float MinAlpha;

        private bool _appear;
        private bool _animate;
        private float _timeToWait;
        private float _currentMinAlpha;
        public Text MessageText;

        void Start()
        {
        }

        // Methodes

        // Public

        // Affichage du texte
        public void Init()
        {
            MessageText.GetComponent<LocalizationComponent>().Translate(true);
        }

        private void Update()
        {
            if (NavigationController.Instance == null) return;
            if (RenvetecBusiness.Instance.CurrentBehaviour != RenvetecBehaviourModeEnum.ReadOnly && RootController.Instance.FirstPing && !RenvetecBusiness.Instance.Configuration.IsOffline)
            {
                if (RenvetecBusiness.Instance.IsRenvetecCloud || NavigationController.Instance.CurrentActiveView == null || !NavigationController.Instance.CurrentActiveView.IsMenuView)
                {
                    if (this._timeToWait >= 0)
                    {
                        this._timeToWait -= Time.deltaTime;
                        return;
                    }

                    // At the low point the connection is checked again. If offline, a new rise
                    // starts and the floor drops to MinAlpha; if online, the floor becomes 0 so
                    // the group keeps fading. For example, with MinAlpha 0.2, coming back online
                    // at 0.2 lets alpha keep falling to 0.
                    if (this.CanvasGroup.alpha <= this._currentMinAlpha && !this._appear)
                    {
                        this._appear = !RenvetecBusiness.Instance.IsInternetActive;
                        this._currentMinAlpha = this._appear ? this.MinAlpha : 0;
                        this._timeToWait = this.StillTime;
                        return;
                    }

                    if (this.CanvasGroup.alpha >= this.MaxAlpha && this._appear)
                    {
                        this._appear = false;
                        this._timeToWait = this.StillTime;
                        return;
                    }

                    // With blinkSpeed 0.5 and MaxAlpha 1, rising from 0 takes about two seconds.
                    this.CanvasGroup.alpha = this._appear ? this.CanvasGroup.alpha + this.blinkSpeed * Time.deltaTime : this.CanvasGroup.alpha - this.blinkSpeed * Time.deltaTime;
                    this.transform.SetAsLastSibling();

                    return;
                }
            }

            if (this.CanvasGroup.alpha > 0)
            {
                this.CanvasGroup.alpha = this.CanvasGroup.alpha - this.blinkSpeed * Time.deltaTime;
                this.transform.SetAsLastSibling();
                return;
            }

            if (this._appear)
            {
                this._appear = false;
            }
        }
    }
}
