/*
 * Fills one member row with a name and a job and attaches the row's four layout elements to a
 * shared LayoutGridHandler. Each element first gets the handler assigned and then registers
 * itself, and the texts are set after all four are registered.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components.Layout;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Framework;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;

public class MemberLineComponent : MonoBehaviour
{
    [SerializeField]
    private LayoutGridElement _container;

    [SerializeField]
    private LayoutGridElement _textContainer;

    [SerializeField]
    private Text _nameText;

    [SerializeField]
    private LayoutGridTextElement _nameTextElement;

    [SerializeField]
    private Text _jobText;

    [SerializeField]
    private LayoutGridTextElement _jobTextElement;

    public void Init(LayoutGridHandler handler, string nameText, string jobText)
    {
        this.RegisterLayoutElementToHandler(_container, handler);
        this.RegisterLayoutElementToHandler(_textContainer, handler);
        this.RegisterLayoutElementToHandler(_nameTextElement, handler);
        this.RegisterLayoutElementToHandler(_jobTextElement, handler);

        _nameText.text = nameText;
        _jobText.text = jobText;
    }

    /// <summary>
    /// Container elements and text elements both go through this path by way of their
    /// LayoutGridBaseElement base.
    /// </summary>
    private void RegisterLayoutElementToHandler(LayoutGridBaseElement element, LayoutGridHandler handler)
    {
        element.Handler = handler;
        element.RegisterToHandler();
    }
}
