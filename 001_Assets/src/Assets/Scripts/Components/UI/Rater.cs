using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.UI
{
    /// <summary>
    /// A rating shown as stars: a rating out of 100 lights one star per 20 (rounded).
    /// </summary>
    public class Rater : MonoBehaviour
    {
        public Image[] Stars;
        public Text Label;

        public void SetRating(int rating100)
        {
            var rating = Mathf.Clamp(rating100, 0, 100);
            var lit = Mathf.RoundToInt(rating / 20f);

            for (var i = 0; i < Stars.Length; i++)
            {
                Stars[i].enabled = i < lit;
            }

            Label.text = (rating / 10f).ToString("0.0");
        }
    }
}
