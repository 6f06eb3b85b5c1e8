using UnityEngine;

public static class TweenExtensions
{
    /// <summary>
    /// Runs every tween of that name on the behaviour's object and its children, except the
    /// Manual ones.
    /// </summary>
    public static void RunTween(this MonoBehaviour behaviour, string name)
    {
        foreach (var tween in behaviour.GetComponentsInChildren<AbstractTween>())
        {
            if (tween.Name == name && tween.Method != TweenMethod.Manual)
            {
                tween.DoRun();
            }
        }
    }
}
