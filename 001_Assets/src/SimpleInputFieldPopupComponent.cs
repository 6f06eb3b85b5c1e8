/*
 * Drives a one-field text popup: the caller sets title and placeholder, subscribes to OnValidate
 * or OnCancel and can yield on WaitForClose, which ends once either button has destroyed the
 * popup.
 */
using System;
using System.Collections;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;
using InputField = UnityEngine.UI.InputField;

public class SimpleInputFieldPopupComponent : MonoBehaviour
{
    [SerializeField]
    private Selectable _inputFieldContent = null;
    [SerializeField]
    private InputField _inputField = null;
    [SerializeField]
    private Text _titleText = null;

    public event Action<string> OnValidate;
    public event Action OnCancel;

    private bool _isDisposed;

    public void SetTitle(string title)
    {
        _titleText.text = title;
    }

    public void SetPlaceholder(string data)
    {
        _inputField.placeholder.GetComponent<Text>().text = data;
    }

    public void Select()
    {
        _inputFieldContent.Select();
    }

    public string GetData()
    {
        return _inputField.text;
    }

    /// <summary>
    /// Subscribers get the field text before the popup is destroyed; with no subscriber the popup
    /// just closes.
    /// </summary>
    public void ClickValidate()
    {
        if(OnValidate != null)
            OnValidate(_inputField.text);

        Destroy(this.gameObject);
    }

    public void ClickCancel()
    {
        if (OnCancel != null)
            OnCancel();

        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        _isDisposed = true;
    }

    /// <summary>
    /// Polls once per frame until OnDestroy sets _isDisposed.
    /// </summary>
    public IEnumerator WaitForClose()
    {
        while (!_isDisposed)
        {
            yield return null;
        }
    }

}
