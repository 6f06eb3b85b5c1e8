/*
 * Loads the main menu in the form the settings name, then starts the sequence end without waiting
 * for it.
 */
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers.Applications;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class LoadingMainMenuAuthStep: IAuthStep
    {

        #region IAuthStep Members

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            // A landscape variation loads the Movies menu as a top menu and waits for it. A
            // portrait variation calls LoadMainMenu without waiting. Any other value loads no menu
            // but still ends the sequence.
            if (RenvetecBusiness.Instance.Settings.MainMenuVariation == MainMenuVariation.Landscape.ToString())
            {
                yield return AuthSequence.Instance.StartCoroutine(RenvetecController.Instance.LoadMenuByName(MenuName.Movies, MenuType.Top));
            }
            else if (RenvetecBusiness.Instance.Settings.MainMenuVariation == MainMenuVariation.Portait.ToString())
            {
                RenvetecController.Instance.LoadMainMenu();
            }

            // Not awaited, so DoWork clears the error and returns while EndSequenceWhenReady keeps
            // running on the sequence object.
            AuthSequence.Instance.StartCoroutine(AuthSequence.Instance.EndSequenceWhenReady());
            context.CurrentConnectError = ConnectErrorEnum.None;
        }
        public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.LoadingMainMenu");
        }

        #endregion
    }
}
