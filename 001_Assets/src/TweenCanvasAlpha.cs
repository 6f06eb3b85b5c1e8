/*
 * Fades alpha through the AbstractTween hooks. A start hook fills _start, then Apply blends from
 * it to ToAlpha, weighted by AlphaCurve.
 */
using UnityEngine;

/// <summary>
/// Fades the CanvasGroup of its object from FromAlpha to ToAlpha.
/// </summary>
public class TweenCanvasAlpha : AbstractTween
{
    public AnimationCurve AlphaCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public float FromAlpha;
    public float ToAlpha = 1f;

    /// <summary>
    /// Stays 0 until one of the two start hooks runs.
    /// </summary>
    private float _start;

    protected override void CaptureCurrentAsStart()
    {
        _start = GetCanvasGroup().alpha;
    }

    protected override void ResetStart()
    {
        _start = FromAlpha;
    }

    protected override void Apply(float time)
    {
        GetCanvasGroup().alpha = Lerp(_start, ToAlpha, AlphaCurve.Evaluate(time));
    }

    private CanvasGroup GetCanvasGroup()
    {
        // Adds a CanvasGroup when none exists, so the tween also works on objects that lack one.
        var canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        return canvasGroup;
    }
}
