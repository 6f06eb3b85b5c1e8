namespace Assets.Scripts.Player.States
{
    /// <summary>
    /// Whether a tile is at rest or still running its focus animation.
    /// </summary>
    public enum ActorButtonState
    {
        Idle,
        Animating
    }
}
