/*
 * Shows the new-menu information during authentication and waits until ShowNewMenuInfo finishes.
 * Unlike the other steps it never sets CurrentConnectError, so the context keeps whatever value it
 * held.
 */
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers.Applications;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class NewMenuTipsAuthStep: IAuthStep
    {

        #region IAuthStep Members

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            yield return AuthSequence.Instance.StartCoroutine(RenvetecController.Instance.ShowNewMenuInfo());
        }
        public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.NewMenuTips");
        }

        #endregion

    }
}
