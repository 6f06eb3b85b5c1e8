/*
 * Binds a menu-bar item (Context) to a slide-panel tile. Init runs Refresh, which sets the label,
 * tap action and icon. When a Popup is attached, Refresh also shows its translated selected value
 * and keeps it current through a SelectedValueChanged handler that OnDestroy removes.
 * UpdateAnimatorFromTouchState turns the touch button's state into the Normal and Highlighted
 * animator flags. Parent and Context must be set before Init, since Refresh reads both.
 */
using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu.Buttons;
using Assets.Scripts.Helpers;
using Assets.Scripts.UI;
using Button = UnityEngine.UI.Button;

public class SlideItemButtonComponent : MonoBehaviour
{
    public Image Icon;
    public Text ValueText;
    public TouchReceiverButton TouchButton;
    public Popup Popup;
    public Animator Animator;

    public SlidePanelComponent Parent { get; set; }

    public MenuBarItem Context { get; set; }

    public void Init()
    {
        Refresh();
    }

    /// <summary>
    /// A null OnClick leaves the touch button's existing action; the icon arrives later from a
    /// coroutine.
    /// </summary>
    void Refresh()
    {
        if (!string.IsNullOrEmpty(Context.LogoResources))
        {
            StartCoroutine(SetIcon(Context.LogoResources));
        }

        ValueText.text = Context.Label;

        TouchButton.ParentView = Parent.ParentViewComponent;
        if (Context.OnClick != null)
        {
            TouchButton.OnShortPressAction = Context.OnClick;
        }

        if (Popup != null)
        {
            UpdateText();
            // One handler per item, whatever the number of refreshes; it goes on destroy.
            Popup.SelectedValueChanged -= OnSelectedValueChanged;
            Popup.SelectedValueChanged += OnSelectedValueChanged;
        }
    }

    /// <summary>
    /// The icon is replaced only when the bundle returns a sprite.
    /// </summary>
    protected IEnumerator SetIcon(string logoResources)
    {
        Sprite s = null;
        yield return StartCoroutine(RenvetecBusiness.Instance.GetSpriteFromBundle(Context.LogoResources, delegate (Sprite sprite)
        {
            s = sprite;
        }));

        if (s != null)
        {
            Icon.sprite = s;
        }
    }

    void OnDestroy()
    {
        if (Popup != null)
            Popup.SelectedValueChanged -= OnSelectedValueChanged;
    }

    /// <summary>
    /// The passed value is not used; UpdateText reads Popup.SelectedValue itself.
    /// </summary>
    private void OnSelectedValueChanged(string s)
    {
        UpdateText();
    }

    private void UpdateText()
    {
        if (Popup != null)
        {
            if (ValueText != null)
            {
                // SelectedValue must hold a string, or the cast throws.
                ValueText.text = ((string)Popup.SelectedValue).TranslateText();
            }
            else
            {
                Popup.SelectedValueChanged -= null;
            }
        }
    }

    protected void UpdateAnimatorFromTouchState()
    {
        if (Animator == null)
            return;

        // Only a long press highlights; a short press, neutral and any other state all show
        // Normal.
        switch (TouchButton.TouchState)
        {
            case TouchButtonState.LongPressed:
                Animator.SetBool("Normal", false);
                Animator.SetBool("Highlighted", true);
                break;
            case TouchButtonState.ShortPressed:
                Animator.SetBool("Normal", true);
                Animator.SetBool("Highlighted", false);
                break;
            case TouchButtonState.Neutral:
            default:
                Animator.SetBool("Normal", true);
                Animator.SetBool("Highlighted", false);
                break;
        }
    }
}
