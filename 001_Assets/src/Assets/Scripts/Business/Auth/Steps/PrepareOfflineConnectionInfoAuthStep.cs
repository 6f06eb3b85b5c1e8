/*
 * Switches the session to the cached collection and authentication key for offline use, and saves
 * the configuration.
 */
using System.Collections;
using Assets.Scripts.Components;

namespace Assets.Scripts.Business.Auth.Steps
{
    public class PrepareOfflineConnectionInfoAuthStep: IAuthStep
    {
        #region IAuthStep Members

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            LoadOfflineCollection(context);
            context.CurrentConnectError = ConnectErrorEnum.None;

            yield break;
        }

        public string GetMessage(AuthSequenceContext context)
        {
            // The translated text is used as a format string, with the cached collection as its
            // argument.
            return string.Format(LocalizationComponent.TranslateText("AuthView.CheckDatabase"), context.Configuration.CacheCollection);
        }

        public void LoadOfflineCollection(AuthSequenceContext context)
        {
            // Copying the cache values into the current fields makes code that reads
            // LastCollectionUsed and AuthKey use the cached pair; the save below writes them with
            // the rest of the configuration.
            context.Configuration.LastCollectionUsed = context.Configuration.CacheCollection;
            context.Configuration.AuthKey = context.Configuration.CacheAuthKey;
            RenvetecBusiness.Instance.SaveConfiguration();
        }
        #endregion
    }
}
