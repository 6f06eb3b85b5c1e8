/*
 * Schedules a delayed media scan at launch when the behaviour mode, connection state and settings
 * allow it, then clears the connection error.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers.Applications;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class PrepareAutoScanAuthStep: IAuthStep
    {
		#region IAuthStep implementation

		public IEnumerator DoWork(AuthSequenceContext context)
		{
            CheckScanAtLauch();
            context.CurrentConnectError = ConnectErrorEnum.None;

		    yield break;
		}

        public string GetMessage(AuthSequenceContext context)
        {
            return LocalizationComponent.TranslateText("AuthView.LaunchBackgroundTasks");
        }

		#endregion

        #region Private Methods

		private void CheckScanAtLauch()
		{
            var behaviourType = RenvetecBusiness.Instance.CurrentBehaviour;

            // Only the Docked, CloudMultiUser and ZBoxServer modes can scan at launch; every other
            // mode returns without scanning.
            if (behaviourType != RenvetecBehaviourModeEnum.Docked
				&& behaviourType != RenvetecBehaviourModeEnum.CloudMultiUser
				&& behaviourType != RenvetecBehaviourModeEnum.ZBoxServer)
            {
                return;
            }


			// A scan needs an online configuration, ScanAtLauch enabled and at least one folder.
			// When IsRenvetecNas is true it also needs IsRenameAsked.
			if (RenvetecBusiness.Instance.Configuration.IsOffline == false
                && RenvetecBusiness.Instance.Settings.ScanAtLauch == true
				&& RenvetecBusiness.Instance.Settings.Folders.Any() )
			{
				//After installation we can scan
				if (RenvetecBusiness.Instance.IsRenvetecNas == false || RenvetecBusiness.Instance.Settings.IsRenameAsked == true)
				{
					//Starting scan with delay
                    RenvetecController.Instance.StartScanWithDelay(5, true, false);
				}
			}
		}

		#endregion
    }
}
