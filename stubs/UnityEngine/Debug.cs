// Stand-in for the Unity engine: UnityEngine.Debug (writes to standard output) and LogType.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at false here; in Unity it is true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(LogType.Log, message);

        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        private static void Write(LogType type, object message)
        {
            string text;
            string stackTrace = "";
            if (message is Exception e)
            {
                text = e.GetType().FullName + ": " + e.Message;
                stackTrace = e.StackTrace ?? "";
            }
            else
            {
                text = message == null ? "Null" : message.ToString();
            }
            switch (type)
            {
                case LogType.Log:
                    Console.Out.WriteLine(text);
                    break;
                case LogType.Warning:
                    Console.Out.WriteLine("Warning: " + text);
                    break;
                case LogType.Exception:
                    Console.Out.WriteLine("Exception: " + message);
                    break;
                default:
                    Console.Out.WriteLine(type + ": " + text);
                    break;
            }
            Application.RaiseLogMessage(text, stackTrace, type);
        }
    }
}
