/*
 * Holds the video, audio and subtitle streams of one media; the constructor starts all three lists
 * empty, so a fresh instance can be enumerated without null checks.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    public class StreamDetails
    {
        public StreamDetails()
        {
            Videos = new List<StreamDetailsVideo>();
            Audios = new List<StreamDetailsAudio>();
            Subtitles = new List<StreamDetailsSubtitle>();
        }

        public List<StreamDetailsVideo> Videos { get; set; }

        public List<StreamDetailsAudio> Audios { get; set; }

        public List<StreamDetailsSubtitle> Subtitles { get; set; }
    }
}
