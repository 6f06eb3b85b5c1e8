/*
 * Holds one editable remote command: its code, its label and its text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomRemoteCommandComponent : MonoBehaviour
{
    public string Command;
    public Text Label;
    public InputField Inputfield;
}
