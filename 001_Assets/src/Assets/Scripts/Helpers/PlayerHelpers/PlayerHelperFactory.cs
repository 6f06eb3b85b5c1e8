/*
 * Defines a result type that pairs an API error code with a menu-launch flag, and a factory that
 * builds the player helper.
 */
using Assets.Scripts.Business;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public class CheckBlurayOptionAndLaunchMediaResult
    {
        public API.ErrorCode ErrorCode
        {
            get;
            set;
        }
        /// <summary>
        /// Set when the media is launched with its disc menu.
        /// </summary>
        public bool LauchWithMenu
        {
            get;
            set;
        }
    }

    public class PlayerHelperFactory
    {
        /// <summary>
        /// Always returns ZappitiPlayerHelper, whatever the platform.
        /// </summary>
        public static AbstractPlayerHelper Create()
        {
            return new ZappitiPlayerHelper();
        }
    }
}
