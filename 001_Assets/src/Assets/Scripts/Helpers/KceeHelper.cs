/*
 * Update runs each frame. When a key went down, GetPressed maps it to an InputEnum through the
 * Keys table and _position advances along keycodes; reaching the end raises onKc and starts over.
 */
using System.Collections.Generic;
using Assets.Scripts.Business;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Listens for a hidden key sequence (keycodes, in order) and raises onKc when it has been
    /// typed completely. A wrong key restarts the sequence.
    /// </summary>
    public class KceeHelper : MonoBehaviour
    {
        public InputEnum[] keycodes;
        public UnityEvent onKc;

        /// <summary>
        /// Index in keycodes of the next expected key.
        /// </summary>
        private int _position;

        // Engine key code values.
        private static readonly Dictionary<InputEnum, KeyCode[]> Keys = new Dictionary<InputEnum, KeyCode[]>
        {
            { InputEnum.Up, new[] { KeyCode.UpArrow } },
            { InputEnum.Down, new[] { KeyCode.DownArrow } },
            { InputEnum.Left, new[] { KeyCode.LeftArrow } },
            { InputEnum.Right, new[] { KeyCode.RightArrow } },
            { InputEnum.Submit, new[] { KeyCode.Return, KeyCode.KeypadEnter } },
            { InputEnum.Cancel, new[] { KeyCode.Escape } },
            { InputEnum.key_1, Digit(1) },
            { InputEnum.key_2, Digit(2) },
            { InputEnum.key_3, Digit(3) },
            { InputEnum.key_4, Digit(4) },
            { InputEnum.key_5, Digit(5) },
            { InputEnum.key_6, Digit(6) },
            { InputEnum.key_7, Digit(7) },
            { InputEnum.key_8, Digit(8) },
            { InputEnum.key_9, Digit(9) },
            { InputEnum.key_0, Digit(0) },
            { InputEnum.key_F6, new[] { KeyCode.F6 } }
        };

        /// <summary>
        /// The top-row digit and the keypad digit both count, so key_5 matches either 5 key.
        /// </summary>
        private static KeyCode[] Digit(int digit)
        {
            return new[] { KeyCode.Alpha0 + digit, KeyCode.Keypad0 + digit };
        }

        private void Update()
        {
            if (keycodes == null || keycodes.Length == 0 || !Input.anyKeyDown)
            {
                return;
            }

            var pressed = GetPressed();
            if (pressed == null)
            {
                // A key that is not in the table is ignored and does not break a sequence in
                // progress.
                return;
            }

            if (pressed.Value == keycodes[_position])
            {
                _position++;
            }
            else
            {
                // A wrong key that equals the first expected key counts as a new start, so with
                // Up, Down, Left the keys Up, Up, Down, Left still raise onKc.
                _position = pressed.Value == keycodes[0] ? 1 : 0;
            }

            if (_position >= keycodes.Length)
            {
                _position = 0;
                if (onKc != null)
                {
                    onKc.Invoke();
                }
            }
        }

        private static InputEnum? GetPressed()
        {
            // Returns the first match in the table's enumeration order, so at most one key a frame
            // is counted, even when several went down together.
            foreach (var entry in Keys)
            {
                foreach (var key in entry.Value)
                {
                    if (Input.GetKeyDown(key))
                    {
                        return entry.Key;
                    }
                }
            }
            return null;
        }
    }
}
