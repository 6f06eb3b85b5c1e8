/*
 * Blinks the digit texts while this selectable is selected and blinking is allowed: full alpha for
 * half a second, then half alpha for half a second, repeating. Otherwise the digits stay at full
 * alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.EditMedia
{
	public class NumbersFocusSelectable : Selectable
	{
		public bool isBlinkingAllowed = true;

		[SerializeField] private Text[] _numbersToBlink;

		private float timer;

		public void Update()
		{
			if(currentSelectionState == SelectionState.Selected && isBlinkingAllowed)
			{
				timer += Time.deltaTime;
				if(timer >= 0.5f && timer < 1f)
				{
					ChangeNumbersAlpha(0.5f);
				}else if(timer >= 1f)
				{
					ChangeNumbersAlpha(1f);
					timer = 0f;
				}
				return;
			}
			ChangeNumbersAlpha(1f);
			timer = 0f;
		}

		private void ChangeNumbersAlpha(float alpha)
		{
			foreach(var number in _numbersToBlink)
			{
				if(number.color.a != alpha)
				{
					// Color is a struct, so a copy is modified and then assigned back.
					var color = number.color;
					color.a = alpha;
					number.color = color;
				}
			}
		}
	}
}
