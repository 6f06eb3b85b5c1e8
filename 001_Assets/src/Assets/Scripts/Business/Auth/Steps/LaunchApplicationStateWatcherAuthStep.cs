/*
 * Starts the periodic application-state poll during authentication and clears the connection
 * error.
 */
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers.Applications;
using UnityEngine;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class LaunchApplicationStateWatcherAuthStep: IAuthStep
    {

        #region IAuthStep Members

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            // Unity's InvokeRepeating calls GetApplicationState on the controller by name, first
            // at once and then every 3 seconds, until it is cancelled.
            RenvetecController.Instance.InvokeRepeating("GetApplicationState", 0, 3);
            context.CurrentConnectError = ConnectErrorEnum.None;

            yield break;
        }
        public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.LaunchBackgroundTasks");
        }

        #endregion
    }
}
