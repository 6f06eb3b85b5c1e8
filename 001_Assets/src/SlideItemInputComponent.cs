/*
 * Input-field variant of the slide item. Start fills in a missing Animator, and its own Refresh
 * shows the icon or hides it when the item has none. Refresh also blocks newlines, uses the item
 * label as placeholder and hooks OnEndEdit, and a short press then selects the field. Update keeps
 * the animator flags in step with touch state.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Helpers;
using Assets.Scripts.UI;
using Button = UnityEngine.UI.Button;

public class SlideItemInputComponent : SlideItemButtonComponent
{
    public InputField ValueInputField;

    private void Start()
    {
        if (Animator == null)
            Animator = GetComponent<Animator>();

        Refresh();
        InitTouchComponents();
    }

    private void Update()
    {
        UpdateAnimatorFromTouchState();
    }

    /// <summary>
    /// This hides the base Refresh rather than overriding it, so Init still runs the base version.
    /// </summary>
    public new void Refresh()
    {
        if (!string.IsNullOrEmpty(Context.LogoResources))
        {
            StartCoroutine(SetIcon(Context.LogoResources));
        }
        else
        {
            Icon.gameObject.SetActive(false);
        }

        ValueInputField.onValidateInput = InputFieldExtension.ValidateNoNewLine;

        ValueInputField.placeholder.GetComponent<Text>().text = Context.Label;
        if (Context.OnEndEdit != null)
        {
            ValueInputField.onEndEdit.AddListener(Context.OnEndEdit);
        }
    }

    private void InitTouchComponents()
    {
        if (TouchButton == null)
        {
            TouchButton = gameObject.AddComponent<TouchReceiverButton>();
        }

        // Touches are routed through the menu bar's view, not Parent's view as in the base
        // Refresh.
        TouchButton.ParentView = RootController.Instance.MenuBar.GetComponent<ViewComponent>();

        TouchButton.OnShortPressAction = delegate
        {
            EventSystem.current.SetSelectedGameObject(ValueInputField.gameObject);
        };
    }
}
