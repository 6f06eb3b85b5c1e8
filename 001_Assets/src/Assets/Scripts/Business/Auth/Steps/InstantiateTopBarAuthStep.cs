/*
 * An authentication step that does no work: DoWork only clears the connection error and ends at
 * once, and GetMessage gives the translated top bar text.
 */
using System.Collections;
using Assets.Scripts.Components;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class InstantiateTopBarAuthStep: IAuthStep
    {

        #region IAuthStep Members

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            context.CurrentConnectError = ConnectErrorEnum.None;

            yield break;
        }
        public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.InstantiateTopBar");
        }

        #endregion
    }
}
