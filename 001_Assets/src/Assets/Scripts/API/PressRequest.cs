using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    /// <summary>
    /// A key press on this player, as RenvetecRemoteControlClient sends it.
    /// </summary>
    [Description("Press a key of the player's remote")]
    public class PressRequest
    {
        public Guid ApiKey { get; set; }

        /// <summary>
        /// Android key code name, e.g. KEYCODE_DPAD_UP.
        /// </summary>
        public string Key { get; set; }

        public int Count { get; set; }
    }
}
