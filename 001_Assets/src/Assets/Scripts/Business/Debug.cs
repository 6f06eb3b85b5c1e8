using System;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Application logger. Information and warnings are written only in debug builds; errors and
    /// exceptions are always written. IsDebugBuild is set once at start-up from the engine.
    /// </summary>
    public static class Debug
    {
        public static bool IsDebugBuild { get; set; }

        public static void Log(object message)
        {
            if (IsDebugBuild)
                UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            if (IsDebugBuild)
                UnityEngine.Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void LogException(Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }
    }
}
