using System.Diagnostics;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Debug logging that exists only in DEBUG builds: without the symbol the calls, and the
    /// building of their messages, are compiled away.
    /// </summary>
    public static class ConditionalDebug
    {
        [Conditional("DEBUG")]
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        [Conditional("DEBUG")]
        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
