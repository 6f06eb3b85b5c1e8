using System;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Scene names. The Renvetec constant refers to the scene named "Demo".
    /// </summary>
    public static class Scenes
    {
        public const String Renvetec = "Demo";
        public const String CheckUpdates = "CheckUpdates";
    }
}
