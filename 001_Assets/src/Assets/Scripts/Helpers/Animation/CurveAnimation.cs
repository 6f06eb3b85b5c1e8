/*
 * Evaluates an AnimationCurve on a normalized scale. Values are divided into fractions of the
 * absolute Min to Max span, the curve is evaluated on those fractions, and the results are scaled
 * back. For example, with Min (0,10) and Max (4,30), x = 1 gives abscissa 0.25; if the curve
 * returns 0.5 there, y is 10 + 0.5 × 20 = 20.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.Animation
{
    public class CurveAnimation : MonoBehaviour
    {
        public AnimationCurve Curve;
        public Vector2 Min;
        public Vector2 Max;

        public float GetYFromX(float x)
        {
            return GetYfromOrdinate(Curve.Evaluate(GetAbscissFromX(x)));
        }

        public float GetYFromAbsciss(float absciss)
        {
            return GetYfromOrdinate(Curve.Evaluate(absciss));
        }

        public float GetAbscissFromX(float x)
        {
            // When Min.x equals Max.x, this divides by zero and yields an infinite or NaN float
            // rather than throwing.
            return (x - Min.x)/Mathf.Abs(Max.x - Min.x);
        }

        public float GetOrdinateFromY(float y)
        {
            return (y - Min.y)/Mathf.Abs(Max.y - Min.y);
        }

        public float GetXFromAbsciss(float absciss)
        {
            return Min.x + absciss*Mathf.Abs(Max.x - Min.x);
        }

        public float GetYfromOrdinate(float ordinate)
        {
            return Min.y + ordinate*Mathf.Abs(Max.y - Min.y);
        }
    }
}
