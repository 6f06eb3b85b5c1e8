using System.IO;
using System.Linq;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Animated backgrounds are videos that the media server sends and that are kept in
    /// BusinessPath.AnimatedBackgroundPath.
    /// </summary>
    public class AnimatedBackgroundHelper
    {
        /// <summary>
        /// True when backgrounds can be had: the media server is reachable, or some are already
        /// kept on the device.
        /// </summary>
        public bool IsAnimatedBackgroundsAvailable()
        {
            if (!RenvetecBusiness.Instance.Configuration.IsOffline)
                return true;

            var folder = BusinessPath.AnimatedBackgroundPath;
            return Directory.Exists(folder) && Directory.GetFiles(folder).Any();
        }
    }
}
