/*
 * Reads media info through a MediaInfoWorkerComponent, taken from RenvetecController.Instance or,
 * if that is null, from TestMediaInfoComponent.Instance. The result is then stamped with the
 * upper-cased file extension. Any exception is logged and swallowed, so callers get either a
 * FileInfo or null.
 */
using System;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers.Applications;

namespace Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers
{
    public class PlayerHdrMediaInfoHelper : AbstractMediaInfoHelper
    {
        public override FileInfo GetFileInfoFromMediaInfo(string filename)
        {
            FileInfo fileInfo = null;
            try
            {
                MediaInfoWorkerComponent mediaInfoWorker = null;
                if (RenvetecController.Instance != null)
                {
                    mediaInfoWorker = RenvetecController.Instance.MediaInfoWorker;
                }
                else if (TestMediaInfoComponent.Instance != null)
                {
                    mediaInfoWorker = TestMediaInfoComponent.Instance.MediaInfoWorker;
                }

                // With neither instance present, the worker is null; this call then fails, and the
                // method logs the error and returns null.
                mediaInfoWorker.ComputeMediaInfo(filename);
                fileInfo = mediaInfoWorker.GenerateFileInfo();

                if (fileInfo == null)
                    return null;

                // GetExtension keeps the dot, so "movie.mkv" gives ".MKV".
                fileInfo.MediaType = System.IO.Path.GetExtension(filename).ToUpper();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Error on method GetFileInfoFromMediaInfo => " + e.Message);
            }

            return fileInfo;
        }
    }
}
