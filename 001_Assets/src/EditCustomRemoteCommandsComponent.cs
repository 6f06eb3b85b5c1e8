/*
 * Builds one editor row per remote command at Start, prefilled from the stored configuration, and
 * writes every row back and saves the configuration when this object is destroyed.
 */
using System.Collections.Generic;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class EditCustomRemoteCommandsComponent : MonoBehaviour
{
    public GameObject CustomRemoteCommandPrefab;

    public GameObject Content;
    public Button SaveButton;

    /// <summary>
    /// Each code here gets one row, shown with the raw code as its label and used as the
    /// configuration key.
    /// </summary>
    private string[] _commandsToEdit = new[] { "VOL_DOWN", "VOL_MUTE", "VOL_UP" }; 

    private List<CustomRemoteCommandComponent> _commandsEditors;
	void Start () {
        _commandsEditors = new List<CustomRemoteCommandComponent>();
        
        foreach (string command in _commandsToEdit)
        {
            CustomRemoteCommandComponent customRemoteCommandComponent = GUIHelper.Instanciate<CustomRemoteCommandComponent>(CustomRemoteCommandPrefab, Content);
            customRemoteCommandComponent.Command = command;
            customRemoteCommandComponent.Label.text = command;

            string commandCustomisation = RenvetecBusiness.Instance.Configuration.GetCustomRemoteCommands(command);
            // A missing or empty customisation leaves the field with the prefab's text.
            if (!string.IsNullOrEmpty(commandCustomisation))
            {
                customRemoteCommandComponent.Inputfield.text = commandCustomisation;
            }
            _commandsEditors.Add(customRemoteCommandComponent);
        }
	}

    void SaveContent()
    {
        foreach (CustomRemoteCommandComponent commandEditor in _commandsEditors)
        {
            // Every row is written, an empty field included, and the configuration is saved once
            // after the loop.
            RenvetecBusiness.Instance.Configuration.SetCustomRemoteCommands(commandEditor.Command, commandEditor.Inputfield.text);
        }
        RenvetecBusiness.Instance.SaveConfiguration();
    }

    void OnDestroy()
    {
        SaveContent();
    }
}
