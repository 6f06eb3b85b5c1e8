/*
 * MountAndGetContextualPath does the work: it splits the folder path into host and share, then
 * reuses a mount point cached in MountedShares under ShareKey, or asks the firmware's Java bridge
 * to mount the share and caches a non-empty answer. Mount runs it and reports only Failed or
 * Mounted. UMount asks the bridge to unmount and logs any error.
 */
using System;
using System.Collections;
using Renvetec.Api.Common;
using UnityEngine;

namespace Assets.Scripts.Helpers.PathHelpers
{
    /// <summary>
    /// Mounts SMB shares with the player firmware, which answers the local mount point (empty
    /// when the share cannot be mounted with the given login).
    /// </summary>
    public class PlayerPathHelper : AbstractPathHelper
    {
        private const string FirmwareClassName = "com.elvenix.zmc4k.pluginandroid.FirmwareBridge";

        public override IEnumerator Mount(Folder folder, Action<MountErrorCode> onResult)
        {
            string mountPoint = null;
            // When run as a coroutine, the nested enumerator runs to its end, so the callback has
            // set mountPoint before the result is mapped.
            yield return MountAndGetContextualPath(folder, k => mountPoint = k);
            if (onResult != null)
            {
                onResult(string.IsNullOrEmpty(mountPoint) ? MountErrorCode.Failed : MountErrorCode.Mounted);
            }
        }

        public override IEnumerator MountAndGetContextualPath(Folder folder, Action<string> onResult)
        {
            string mountPoint = null;
            string host, share, rest;
            if (folder != null && TrySplitNetworkPath(folder.Path, out host, out share, out rest))
            {
                if (!string.IsNullOrEmpty(folder.Host))
                {
                    host = folder.Host.TrimStart('\\');
                }

                var key = ShareKey(host, share);
                if (!MountedShares.TryGetValue(key, out mountPoint))
                {
                    try
                    {
                        var firmware = new AndroidJavaClass(FirmwareClassName);
                        // The call is synchronous inside this coroutine step, so the frame waits
                        // for it; null login parts are sent as empty strings.
                        mountPoint = firmware.CallStatic<string>("MountSmbShare", host, share, folder.UserName ?? string.Empty, folder.UserCryptedPassword ?? string.Empty, folder.Domain ?? string.Empty);
                    }
                    catch (Exception ex)
                    {
                        // A bridge failure, for example when the Java class is absent, counts as a
                        // failed mount.
                        Debug.LogException(ex);
                        mountPoint = null;
                    }

                    // Failures are not cached, so the next call asks the firmware again.
                    if (!string.IsNullOrEmpty(mountPoint))
                    {
                        MountedShares[key] = mountPoint;
                    }
                }
            }

            // The result is delivered one frame later, even on a cache hit.
            yield return null;

            if (onResult != null)
            {
                onResult(string.IsNullOrEmpty(mountPoint) ? null : mountPoint);
            }
        }

        protected override void UMount(string mountPoint)
        {
            try
            {
                var firmware = new AndroidJavaClass(FirmwareClassName);
                firmware.CallStatic("UMountSmbShare", mountPoint);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
