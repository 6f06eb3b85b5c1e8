/*
 * When online, opens the settings screen during authentication if no folder is configured, and
 * otherwise hides the login background.
 */
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class ShowFolderSettingsAuthStep: IAuthStep
    {

        #region IAuthStep Members

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            if (!context.Configuration.IsOffline)
            {
                // With no folder, the settings coroutine is waited on; with one or more, only the
                // login background is hidden. Offline sessions do neither, and every path clears
                // the error.
                if (RenvetecBusiness.Instance.Settings.Folders.Length < 1)
                {
                    yield return RenvetecController.Instance.ShowSettingsCoroutine(null);
                }
                else
                {
                    // hide login background, otherwise we won't see the popup...
                    RootController.Instance.SetLoginBackgroundVisible(false);
                }
            }

            context.CurrentConnectError = ConnectErrorEnum.None;
        }
        public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.ShowFolderSettings");
        }

        #endregion
    }
}
