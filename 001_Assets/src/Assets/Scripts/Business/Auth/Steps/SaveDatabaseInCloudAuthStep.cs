/*
 * Backs up the current collection's database to the cloud during authentication when the server
 * runtime type calls for it, and waits for the upload call to finish.
 */
using System.Collections;
using Assets.Scripts.Components;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Business.Auth.Steps
{
    internal class SaveDatabaseInCloudAuthStep: IAuthStep
    {
        #region IAuthStep implementation

        /// <summary>
        /// Holds the context passed to DoWork so the error can be set after the cloud call.
        /// </summary>
        private AuthSequenceContext _context;

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            _context = context;

            // Only a Renvetec server runtime backs up to the cloud. Other runtimes skip the step.
            if (RenvetecBusiness.Instance.Configuration.ServerRuntimeType != UdpMessage.ServerRuntimeType.Renvetec)
            {
                _context.CurrentConnectError = ConnectErrorEnum.None;
                yield break;
            }

            SaveDatabaseInCloudResult result = null;
            // Waits for the cloud call, which gets the current auth key and collection. The error
            // is set to none whatever the call returns.
            yield return AuthSequence.Instance.StartCoroutine(RenvetecCloudClient.SaveDatabaseInCloud(RenvetecBusiness.Instance.AuthKey, RenvetecBusiness.Instance.Collection, k =>
            {
                result = k;
            }));

            _context.CurrentConnectError = ConnectErrorEnum.None;
        }

        public string GetMessage(AuthSequenceContext context)
        {
            // The translated text is formatted with the collection alias set by the first-menu
            // step.
            return string.Format(LocalizationComponent.TranslateText("AuthView.CheckDatabase"), RenvetecBusiness.Instance.Configuration.LastCollectionUsedAlias);
        }

        #endregion
    }
}
