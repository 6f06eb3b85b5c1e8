/*
 * Holds one VirtualRemoteKeyComponent reference per button of an on-screen remote, assigned in the
 * Unity inspector. The class has no behaviour of its own, so other code reaches each key through
 * these public fields.
 */
namespace Assets.Scripts.Components.VirtualRemote
{
    using UnityEngine;

    public class VirtualRemoteKeyboardComponent : MonoBehaviour
    {
        /// <summary>
        /// Transport, application, repeat and colour keys.
        /// </summary>
        public VirtualRemoteKeyComponent Prev;
        public VirtualRemoteKeyComponent Play;
        public VirtualRemoteKeyComponent Next;
        public VirtualRemoteKeyComponent Zappiti;
        public VirtualRemoteKeyComponent Repeat;
        public VirtualRemoteKeyComponent Explorer;
        public VirtualRemoteKeyComponent Red;
        public VirtualRemoteKeyComponent Green;
        public VirtualRemoteKeyComponent Yellow;
        public VirtualRemoteKeyComponent Blue;
        /// <summary>
        /// Navigation keys, directional pad, confirmation and power.
        /// </summary>
        public VirtualRemoteKeyComponent Home;
        public VirtualRemoteKeyComponent Info;
        public VirtualRemoteKeyComponent Menu;
        public VirtualRemoteKeyComponent Back;
        public VirtualRemoteKeyComponent Up;
        public VirtualRemoteKeyComponent Down;
        public VirtualRemoteKeyComponent Left;
        public VirtualRemoteKeyComponent Right;
        public VirtualRemoteKeyComponent Ok;
        public VirtualRemoteKeyComponent Power;
        /// <summary>
        /// Picture, volume, aspect ratio and paging keys.
        /// </summary>
        public VirtualRemoteKeyComponent Zoom;
        public VirtualRemoteKeyComponent Delete;
        public VirtualRemoteKeyComponent ThreeD;
        public VirtualRemoteKeyComponent VolUp;
        public VirtualRemoteKeyComponent VolDown;
        public VirtualRemoteKeyComponent AspRatio;
        public VirtualRemoteKeyComponent VolMute;
        public VirtualRemoteKeyComponent PageUp;
        public VirtualRemoteKeyComponent PageDown;
        /// <summary>
        /// Digit keys; Keycode_0 is declared after Keycode_9.
        /// </summary>
        public VirtualRemoteKeyComponent Keycode_1;
        public VirtualRemoteKeyComponent Keycode_2;
        public VirtualRemoteKeyComponent Keycode_3;
        public VirtualRemoteKeyComponent Keycode_4;
        public VirtualRemoteKeyComponent Keycode_5;
        public VirtualRemoteKeyComponent Keycode_6;
        public VirtualRemoteKeyComponent Keycode_7;
        public VirtualRemoteKeyComponent Keycode_8;
        public VirtualRemoteKeyComponent Keycode_9;
        public VirtualRemoteKeyComponent Keycode_0;
        /// <summary>
        /// Subtitle and audio track keys, followed by Close.
        /// </summary>
        public VirtualRemoteKeyComponent Subtitle;
        public VirtualRemoteKeyComponent Audio;
        public VirtualRemoteKeyComponent Close;
    }
}
