/*
 * Holds a mount's error code, mounted path and cleanup action, which Dispose runs if one is set;
 * CopyFrom takes these over from another result, or marks Failed when given null.
 */
using System;

namespace Assets.Scripts.Helpers.PathHelpers
{
    public class MountResult : IDisposable
    {
        public MountErrorCode MountErrorCode { get; set; }
        public string MountedPath { get; set; }
        public Action OnDispose;

        public void Dispose()
        {
            if (OnDispose != null)
            {
                OnDispose();
            }
        }

        public void CopyFrom(MountResult mounthResult)
        {
            if (mounthResult == null)
            {
                this.MountErrorCode = MountErrorCode.Failed;
                return;
            }

            this.MountErrorCode = mounthResult.MountErrorCode;
            this.MountedPath = mounthResult.MountedPath;
            this.OnDispose = mounthResult.OnDispose;
            // Cleared so that disposing the source no longer runs the cleanup moved here.
            mounthResult.OnDispose = null;
        }
    }
}
