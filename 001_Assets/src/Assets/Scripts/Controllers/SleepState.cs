namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// The screensaver cycle of the root controller: Awake, FallingAsleep, NearlySleeping,
    /// Sleeping, then Awaking and NearlyAwake back to Awake.
    /// </summary>
    public enum SleepState
    {
        Awake,
        FallingAsleep,
        NearlySleeping,
        Sleeping,
        Awaking,
        NearlyAwake
    }
}
