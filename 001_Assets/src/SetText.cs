/*
 * When it starts, sets the attached Text to the French message if the last culture used is fr-FR,
 * and to the English message for any other culture.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Business;

public class SetText : MonoBehaviour
{
    public string frenchMessage;
    public string englishMessage;

    private void Start()
    {
        var text = GetComponent<Text>();
        if (RenvetecBusiness.Instance.Configuration.LastCultureUsed == "fr-FR")
        {
            text.text = frenchMessage;
            return;
        }

        text.text = englishMessage;
    }

    private void Update()
    {
    }
}
