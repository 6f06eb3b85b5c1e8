using System;
using UnityEngine;

/// <summary>
/// A one-shot animation driven by callbacks: after Delay, OnStart, then OnProgress from 0 to 1
/// over Duration seconds, then OnFinish; the component then removes itself. The callbacks can be
/// set right after the component is added.
/// </summary>
public class Anim : MonoBehaviour
{
    public float Duration;
    public float Delay;
    public Action OnStart;
    public Action<float> OnProgress;
    public Action OnFinish;

    private float _elapsed;
    private bool _started;
    private bool _finished;

    private void Update()
    {
        if (_finished)
        {
            return;
        }

        _elapsed += Time.deltaTime;
        if (_elapsed < Delay)
        {
            return;
        }

        if (!_started)
        {
            _started = true;
            if (OnStart != null)
            {
                OnStart();
            }
        }

        var progress = Duration <= 0f ? 1f : Mathf.Clamp01((_elapsed - Delay) / Duration);
        if (OnProgress != null)
        {
            OnProgress(progress);
        }

        if (progress >= 1f)
        {
            _finished = true;
            if (OnFinish != null)
            {
                OnFinish();
            }

            Destroy(this);
        }
    }
}
