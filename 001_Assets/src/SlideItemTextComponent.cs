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

/// <summary>
/// Slide-panel entry that only holds an icon and a text; it has no behaviour of its own.
/// </summary>
public class SlideItemTextComponent : MonoBehaviour
{
    public Image Icon;
    public Text ValueText;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
