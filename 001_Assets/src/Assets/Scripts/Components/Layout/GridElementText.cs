using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Layout
{
    /// <summary>
    /// While UsePercent is on, the text's font size follows its rectangle's height, e.g. during a
    /// zoom; off, the size stays where it is.
    /// </summary>
    public class GridElementText : MonoBehaviour
    {
        public bool UsePercent;

        [SerializeField] private float _percent = 0.5f;

        private void Update()
        {
            if (!UsePercent)
                return;

            Text text = GetComponent<Text>();
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (text == null || rectTransform == null)
                return;

            text.fontSize = Mathf.Max(1, Mathf.RoundToInt(rectTransform.rect.height * _percent));
        }
    }
}
