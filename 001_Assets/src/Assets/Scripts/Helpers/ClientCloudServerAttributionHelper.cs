using System.Collections;
using Assets.Scripts.Business;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Works out whether this client can reach its cloud server before cloud-backed downloads
    /// are looked up.
    /// </summary>
    public class ClientCloudServerAttributionHelper
    {
        public bool IsCloudServerAttributed { get; private set; }

        public IEnumerator ComputeCloudServerAttribution()
        {
            IsCloudServerAttributed = false;
            if (RenvetecBusiness.Instance.Configuration.IsOffline)
            {
                yield break;
            }

            IsAliveResult alive = null;
            yield return RenvetecCloudClient.IsAlive(result => alive = result);
            IsCloudServerAttributed = alive != null && alive.ErrorCode == ErrorCode.None;
        }
    }
}
