using System;
using System.Collections;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Client of the remote-control service of a player: key presses sent to Target.
    /// </summary>
    class RenvetecRemoteControlClient : AbstractZappitiClient
    {
        /// <summary>
        /// The player's port, the one remote playback posts to as well.
        /// </summary>
        private const int RemoteControlPort = 8990;

        /// <summary>
        /// Address of the player that receives the key presses; empty when no player is known.
        /// </summary>
        public static string Target { get; set; }

        private static string Api
        {
            get
            {
                if (string.IsNullOrEmpty(Target))
                    return null;

                return string.Format(ApiLocalFormat, Target, RemoteControlPort);
            }
        }

        /// <summary>
        /// Presses a key count times on the target. Nothing is cached and a timeout is not shown.
        /// </summary>
        public static IEnumerator Press(string key, int count, Action<PressResult> onResult)
        {
            return Get(Api, new PressRequest() { ApiKey = ApiKey, Key = key, Count = count }, onResult, 5, false, false);
        }
    }
}
