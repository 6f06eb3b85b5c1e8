/*
 * Describes the Zappiti Player Dolby Vision, with the same picture bounds as the 4K HDR helper
 * (below 8192 pixels per side). It has no file limit and takes its OS version from the firmware
 * bridge's display name.
 */
using Assets.Scripts.Business;

namespace Assets.Scripts.Helpers.DeviceHelpers
{
    public class ZappitiPlayerDolbyVisionDeviceHelper : DeviceHelper
    {
        public override bool IsPictureSupported(int width, int height)
        {
            // Zero sizes fail in the base check; 8192 or more on either side fails here.
            return base.IsPictureSupported(width, height) && width < 8192 && height < 8192;
        }

        public override string DeviceType
        {
            get { return "Zappiti Player Dolby Vision"; }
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
