/*
 * Moves the anchored position through the AbstractTween hooks. A start hook fills _start, then
 * Apply blends each axis from it to ToPosition, weighted by that axis's curve.
 */
using UnityEngine;

/// <summary>
/// Moves its object from FromPosition to ToPosition (its anchored position), one curve per axis.
/// </summary>
public class TweenRectTransform : AbstractTween
{
    public AnimationCurve PosXCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public AnimationCurve PosYCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public AnimationCurve PosZCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public Vector3 FromPosition;
    public Vector3 ToPosition;

    /// <summary>
    /// Two-dimensional because anchoredPosition is; ResetStart takes only x and y from
    /// FromPosition.
    /// </summary>
    private Vector2 _start;

    protected override void CaptureCurrentAsStart()
    {
        var rect = transform as RectTransform;
        // Without a RectTransform the start falls back to zero, and Apply then changes nothing.
        _start = rect == null ? Vector2.zero : rect.anchoredPosition;
    }

    protected override void ResetStart()
    {
        _start = new Vector2(FromPosition.x, FromPosition.y);
    }

    protected override void Apply(float time)
    {
        var rect = transform as RectTransform;
        if (rect == null)
        {
            return;
        }

        rect.anchoredPosition = new Vector2(
            Lerp(_start.x, ToPosition.x, PosXCurve.Evaluate(time)),
            Lerp(_start.y, ToPosition.y, PosYCurve.Evaluate(time)));
    }
}
