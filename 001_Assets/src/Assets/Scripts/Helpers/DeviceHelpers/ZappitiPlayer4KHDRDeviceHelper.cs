/*
 * Describes the Zappiti Player 4K HDR, which is also the factory's fallback. It has a fixed type
 * and family, takes its OS version from the firmware bridge's display name, has no file limit, and
 * accepts pictures below 8192 pixels per side.
 */
using Assets.Scripts.Business;

namespace Assets.Scripts.Helpers.DeviceHelpers
{
    public class ZappitiPlayer4KHDRDeviceHelper : DeviceHelper
    {
        public override bool IsPictureSupported(int width, int height)
        {
            // Example: 7680x4320 passes, while 8192x4320 fails.
            return base.IsPictureSupported(width, height) && width < 8192 && height < 8192;
        }

        public override string DeviceType
        {
            get { return "Zappiti Player 4K HDR"; }
        }

        public override string DeviceFamily
        {
            get { return "Android"; }
        }

        public override string OsVersion
        {
            get
            {
                var zappitiPluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
                return zappitiPluginFirmwareBridge.GetDisplayName();
            }
        }

        public override void SetScreenAutoRotate()
        {
            
        }
    }
}
