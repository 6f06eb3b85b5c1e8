/*
 * Toggle variant of the slide item: Start sets the label and the item's value-change listener,
 * then locks the toggle so the touch button flips it, and Update keeps the animator flags in step
 * with touch state.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Helpers;
using Assets.Scripts.UI;
using Button = UnityEngine.UI.Button;

public class SlideItemToggleComponent : SlideItemButtonComponent
{
    public Toggle ValueToggle;

    private void Start()
    {
        if (Animator == null)
            Animator = GetComponent<Animator>();

        ValueText.text = Context.Label;
        if (Context.OnToggleValueChange != null)
        {
            ValueToggle.onValueChanged.AddListener(Context.OnToggleValueChange);
        }
        InitTouchComponents();
    }

    private void Update()
    {
        UpdateAnimatorFromTouchState();
    }

    private void InitTouchComponents()
    {
        // With the toggle not interactable, pointer clicks on it are ignored, and the press
        // delegate below is the path that flips it here.
        ValueToggle.interactable = false;

        if (TouchButton == null)
        {
            TouchButton = gameObject.AddComponent<TouchReceiverButton>();
        }

        TouchButton.ParentView = RootController.Instance.MenuBar.GetComponent<ViewComponent>();

        TouchButton.OnShortPressAction =
            TouchButton.OnLongPressAction = delegate
            {
                // Setting isOn raises onValueChanged, so the item's listener sees each flip.
                ValueToggle.isOn = !ValueToggle.isOn;
            };
    }
}
