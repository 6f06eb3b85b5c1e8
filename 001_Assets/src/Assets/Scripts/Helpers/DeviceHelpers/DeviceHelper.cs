/*
 * Chooses a DeviceHelper from the platform name reported by the firmware bridge. It also defines
 * the facts each helper provides: type, family, OS version, supported picture size, an optional
 * file limit and screen rotation.
 */
using System;
using Assets.Scripts.Business;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Helpers.DeviceHelpers
{
    internal static class DeviceHelperFactory
    {
        public static DeviceHelper Create()
        {
            var zappitiPluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
            switch (zappitiPluginFirmwareBridge.GetPlatformName())
            {
                case "PlayerDolbyVision":
                    return new ZappitiPlayerDolbyVisionDeviceHelper();
                case "Player4KHDR":
                    return new ZappitiPlayer4KHDRDeviceHelper();
                case "Player4K":
                    return new ZappitiPlayer4KDeviceHelper();
                // Platform names that match no case fall back to the 4K HDR helper.
                default:
                    return new ZappitiPlayer4KHDRDeviceHelper();
            }
        }
    }
    public abstract class DeviceHelper
    {
        public abstract string DeviceType { get; }
        public abstract string DeviceFamily { get; }
        public abstract string OsVersion { get; }

        /// <summary>
        /// Only a zero width or height is rejected here; subclasses add upper bounds on top of this
        /// check.
        /// </summary>
        public virtual bool IsPictureSupported(int width, int height)
        {
            if (width == 0 || height == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Null by default; the 4K helper returns 50.
        /// </summary>
        public virtual int? FileLimit { get { return null; } }

        public abstract void SetScreenAutoRotate();
    }
}
