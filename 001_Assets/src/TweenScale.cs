/*
 * Scales localScale through the AbstractTween hooks, blending each axis from _start to ToScale by
 * its own curve.
 */
using UnityEngine;

/// <summary>
/// Scales its object from FromScale to ToScale, one curve per axis.
/// </summary>
public class TweenScale : AbstractTween
{
    public AnimationCurve ScaleXCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public AnimationCurve ScaleYCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public AnimationCurve ScaleZCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    /// <summary>
    /// Both ends default to Vector3.one, so until they are set the tween has nothing to change.
    /// </summary>
    public Vector3 FromScale = Vector3.one;
    public Vector3 ToScale = Vector3.one;

    private Vector3 _start;

    protected override void CaptureCurrentAsStart()
    {
        // Starting from the current scale lets the tween continue from wherever the object already
        // is.
        _start = transform.localScale;
    }

    protected override void ResetStart()
    {
        _start = FromScale;
    }

    protected override void Apply(float time)
    {
        transform.localScale = new Vector3(
            Lerp(_start.x, ToScale.x, ScaleXCurve.Evaluate(time)),
            Lerp(_start.y, ToScale.y, ScaleYCurve.Evaluate(time)),
            Lerp(_start.z, ToScale.z, ScaleZCurve.Evaluate(time)));
    }
}
