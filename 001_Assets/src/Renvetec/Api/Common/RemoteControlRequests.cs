using System;

namespace Renvetec.Api.Common
{
    // Request to the player's remote-control service. The function called is "Press".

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
