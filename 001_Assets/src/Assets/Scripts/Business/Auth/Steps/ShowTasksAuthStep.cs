/*
 * When online, asks the server for its state and opens the task list if the server reports any
 * tasks.
 */
using System;
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers.Applications;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class ShowTasksAuthStep: IAuthStep
    {

        #region IAuthStep Members

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            if (!context.Configuration.IsOffline)
            {
                // The date of the last known state is sent. With no state yet,
                // DateTime.MinValue.Ticks, which is 0, is sent instead.
                var current = RenvetecController.Instance.CurrentState == null ? DateTime.MinValue.Ticks : RenvetecController.Instance.CurrentState.Date;

                // If the callback never runs, the empty StateResult created here is checked; a
                // callback that passes null skips the task list.
                StateResult state = new StateResult();
                yield return AuthSequence.Instance.StartCoroutine(RenvetecClient.GetState(current, result =>
                {
                    state = result;
                }));

                //We show task list only if there is some task live with the server
                if (state != null
                    && state.TaskCount != 0)
                {
                    RenvetecController.Instance.ShowTaskList(null);
                }
            }

            context.CurrentConnectError = ConnectErrorEnum.None;
        }
        public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.ShowTasks");
        }

        #endregion
    }
}
