using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A named animation of one value of its object, run by name with RunTween or directly with
/// DoRun. From runs from the start value to the end value; To from the current value to the end
/// value; Manual like From, but only through DoRun.
/// </summary>
public abstract class AbstractTween : MonoBehaviour
{
    public string Name;
    public float Duration = 1f;
    public TweenMethod Method = TweenMethod.From;
    public UnityEvent OnCompleted;

    private float _elapsed;
    private bool _running;

    public void DoRun()
    {
        if (Method == TweenMethod.To)
        {
            CaptureCurrentAsStart();
        }
        else
        {
            ResetStart();
        }

        _elapsed = 0f;
        _running = true;
        Apply(0f);
    }

    /// <summary>
    /// Takes the object's current value as the start of a To run.
    /// </summary>
    protected abstract void CaptureCurrentAsStart();

    /// <summary>
    /// Takes the configured start value as the start of a From or Manual run.
    /// </summary>
    protected abstract void ResetStart();

    /// <summary>
    /// Sets the value at this point of the run, 0 to 1.
    /// </summary>
    protected abstract void Apply(float time);

    /// <summary>
    /// Not clamped: a curve may overshoot its end value.
    /// </summary>
    protected static float Lerp(float from, float to, float amount)
    {
        return from + (to - from) * amount;
    }

    private void Update()
    {
        if (!_running)
        {
            return;
        }

        _elapsed += Time.deltaTime;
        var time = Duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / Duration);
        Apply(time);

        if (time >= 1f)
        {
            _running = false;
            if (OnCompleted != null)
            {
                OnCompleted.Invoke();
            }
        }
    }
}
