/*
 * Chooses the media info helper at call time. When the firmware bridge reports player media info
 * as available, Create returns PlayerHdrMediaInfoHelper; otherwise it returns
 * PlayerMediaInfoHelper.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers;

namespace Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers
{
    public class FactoryMediaInfoHelper
    {
        public static AbstractMediaInfoHelper Create()
        {
            // A fresh bridge is built on every call, so the availability check is repeated each
            // time.
            var bridge = new RenvetecPluginFirmwareBridge();
            bool isPlayerMediaInfoAvailable = bridge.IsPlayerMediaInfoAvailable();

            if (isPlayerMediaInfoAvailable)
            {
                return new PlayerHdrMediaInfoHelper();
            }

            return new PlayerMediaInfoHelper();
        }
    }
}
