using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Layout
{
    /// <summary>
    /// A text whose font size is a share of the grid's height.
    /// </summary>
    public class LayoutGridTextElement : LayoutGridBaseElement
    {
        public float RelativeFontSize = 0.03f;

        public override void Apply(Vector2 gridSize)
        {
            Text text = GetComponent<Text>();
            if (text == null || gridSize.y <= 0f)
                return;

            text.fontSize = Mathf.Max(1, Mathf.RoundToInt(gridSize.y * RelativeFontSize));
        }
    }
}
