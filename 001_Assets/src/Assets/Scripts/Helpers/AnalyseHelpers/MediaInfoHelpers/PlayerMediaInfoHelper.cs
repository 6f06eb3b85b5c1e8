/*
 * Builds a FileInfo from the JavaInfo result of RenvetecController.Instance.getMediaInfo, filling
 * one video entry and one audio entry from its KEY_ fields. ComputeMediaInfo has to run before
 * Result is read. A null result is logged and yields null, and any exception is logged and
 * swallowed.
 */
using System;
using Assets.Scripts.Controllers.Applications;

namespace Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers
{
    public class PlayerMediaInfoHelper : AbstractMediaInfoHelper
    {
        public override FileInfo GetFileInfoFromMediaInfo(string filename)
        {
            FileInfo fileInfo = null;
            try
            {
                RenvetecController.Instance.getMediaInfo.ComputeMediaInfo(filename);
                Components.JavaInfo mediaInfo = RenvetecController.Instance.getMediaInfo.Result;

                if (mediaInfo == null)
                {
                    UnityEngine.Debug.LogError("***RetrieverInfo NULL");
                    return null;
                }

                // If an exception is thrown after this point, the catch still returns this partly
                // filled FileInfo.
                fileInfo = new FileInfo();

                fileInfo.StreamDetails = new StreamDetails();
                fileInfo.StreamDetails.Videos.Add(new StreamDetailsVideo());
                fileInfo.StreamDetails.Videos[0].FrameRate = mediaInfo.KEY_FRAMERATE;
                fileInfo.StreamDetails.Videos[0].Codec = mediaInfo.KEY_VIDEO_CODEC;
                fileInfo.StreamDetails.Videos[0].Duration = mediaInfo.KEY_DURATION;
                fileInfo.StreamDetails.Videos[0].Height = mediaInfo.KEY_HEIGHT;
                fileInfo.StreamDetails.Videos[0].Width = mediaInfo.KEY_WIDTH;

                // Duration gets a unit suffix, so a KEY_DURATION of "5400000" becomes "5400000ms";
                // a null duration stays null.
                if (fileInfo.StreamDetails.Videos[0].Duration != null)
                    fileInfo.StreamDetails.Videos[0].Duration += "ms";

                fileInfo.StreamDetails.Audios.Add(new StreamDetailsAudio());
                fileInfo.StreamDetails.Audios[0].Format = mediaInfo.KEY_AUDIO_CODEC;
                fileInfo.StreamDetails.Audios[0].Language = mediaInfo.KEY_LANGUAGE;
                fileInfo.StreamDetails.Audios[0].Channels = mediaInfo.KEY_CHANNEL_COUNT;

                UnityEngine.Debug.LogError("***RetrieverInfo Ok");

                string fileExtension = System.IO.Path.GetExtension(filename);
                // The extension keeps its dot, so "clip.mp4" gives ".MP4".
                fileInfo.MediaType = fileExtension.ToUpper();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("***RetrieverInfo ERROR" + e);
            }
            return fileInfo;
        }
    }
}
