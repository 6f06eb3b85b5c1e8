/*
 * Describes the Zappiti Player 4K with a fixed type and family. Its OS version comes from the
 * firmware bridge's display name, its file limit is 50, and it accepts pictures below 4096 pixels
 * per side.
 */
using Assets.Scripts.Business;

namespace Assets.Scripts.Helpers.DeviceHelpers
{
    public class ZappitiPlayer4KDeviceHelper : DeviceHelper
    {
        public override bool IsPictureSupported(int width, int height)
        {
            // The bounds are strict: 4096x2160 is rejected while 4095x2160 passes, and zero sizes
            // already fail in the base check.
            return base.IsPictureSupported(width, height) && width < 4096 && height < 4096;
        }

        public override int? FileLimit
        {
            get
            {
                return 50;
            }
        }


        public override string DeviceType
        {
            get { return "Zappiti Player 4K"; }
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
