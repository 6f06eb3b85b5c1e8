/*
 * Describes a generic Android device from Unity's SystemInfo, with the family fixed to Android and
 * screen auto-rotate left empty.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.DeviceHelpers
{
    public class ZappitiDeviceAndroid : DeviceHelper
    {
        public override string DeviceType
        {
            get { return SystemInfo.deviceModel; }
        }

        public override string DeviceFamily
        {
            get { return "Android"; }
        }

        public override string OsVersion
        {
            get { return SystemInfo.operatingSystem; }
        }

        public override void SetScreenAutoRotate()
        {

        }
    }
}
