using System.Collections;
using Assets.Scripts.Business;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// Volume of the media center's soundtracks, one of the SoundtrackVolumeEnum levels.
    /// </summary>
    public class SoundtrackHelper
    {
        private readonly SoundtrackVolumeEnum _level;
        private float _volume = 1f;

        public SoundtrackHelper(SoundtrackVolumeEnum level)
        {
            _level = level;
        }

        /// <summary>
        /// Applies the level as a volume from 0.1 (Minimum) to 1 (Maximum), on the next frame.
        /// </summary>
        public IEnumerator SetVolumeSoundtrack()
        {
            yield return null;

            switch (_level)
            {
                case SoundtrackVolumeEnum.Minimum:
                    _volume = 0.1f;
                    break;
                case SoundtrackVolumeEnum.Low:
                    _volume = 0.3f;
                    break;
                case SoundtrackVolumeEnum.Medium:
                    _volume = 0.5f;
                    break;
                case SoundtrackVolumeEnum.High:
                    _volume = 0.75f;
                    break;
                default:
                    _volume = 1f;
                    break;
            }

            UnityEngine.Debug.Log("Soundtrack volume: " + _volume);
        }
    }
}
