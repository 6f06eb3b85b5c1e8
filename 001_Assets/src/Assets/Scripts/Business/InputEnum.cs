/*
 * Input commands numbered from 1, so zero matches no member; key_1 to key_9 are 7 to 15, key_0 is
 * 16, and key_F6 is 17.
 */
using Assets.Scripts.Business;

namespace Assets.Scripts.Business
{
    public enum InputEnum
    {
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4,
        Submit = 5,
        Cancel = 6,
        key_1 = 7,
        key_2 = 8,
        key_3 = 9,
        key_4 = 10,
        key_5 = 11,
        key_6 = 12,
        key_7 = 13,
        key_8 = 14,
        key_9 = 15,
        key_0 = 16,
        key_F6 = 17
    }
}
