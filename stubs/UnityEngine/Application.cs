// Stand-in for the Unity engine: UnityEngine.Application (paths, platform, version, OpenURL, Quit, log events).
// persistentDataPath = env DOTRIKE_PERSISTENT (default ./persistent under the working directory);
// dataPath = the repo's Unity Assets folder 001_InGame/src/Assets (env DOTRIKE_ASSETS overrides; otherwise found
// by walking up from the working directory and from the program's folder).
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17,
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Unknown = 42,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event Action quitting;

        /// <summary>
        /// The event is raised only through this call here; Unity raises it itself for each logged
        /// message.
        /// </summary>
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("DOTRIKE_PERSISTENT");
                var path = Path.GetFullPath(string.IsNullOrEmpty(env) ? "persistent" : env);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("DOTRIKE_ASSETS");
                if (!string.IsNullOrEmpty(env))
                {
                    return Path.GetFullPath(env);
                }
                return FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory) ??
                    Path.GetFullPath(Path.Combine("001_InGame", "src", "Assets"));
            }
        }

        private static string FindAssets(string start)
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "001_InGame", "src", "Assets");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return RuntimePlatform.OSXPlayer;
                }
                // Any system other than Windows or macOS reports LinuxPlayer, and no editor value
                // is ever returned, unlike Unity inside its editor.
                return RuntimePlatform.LinuxPlayer;
            }
        }

        private static Assembly ProgramAssembly => Assembly.GetEntryAssembly() ?? typeof(Application).Assembly;

        /// <summary>The running program's version.</summary>
        public static string version
        {
            get
            {
                var v = ProgramAssembly.GetName().Version;
                return v == null ? "0" : v.Major + "." + v.Minor + "." + v.Build;
            }
        }

        /// <summary>The running program's product name (its assembly's product, else its name).</summary>
        public static string productName =>
            ProgramAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? ProgramAssembly.GetName().Name;

        /// <summary>
        /// The assembly name stands in here for Unity's bundle identifier from the player settings.
        /// </summary>
        public static string identifier => ProgramAssembly.GetName().Name;

        /// <summary>This machine's user interface language (the languages the project tells apart, else Unknown).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ja": return SystemLanguage.Japanese;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable()
                        ? NetworkReachability.ReachableViaLocalAreaNetwork
                        : NetworkReachability.NotReachable;
                }
                catch (NetworkInformationException)
                {
                    return NetworkReachability.NotReachable;
                }
            }
        }

        /// <summary>Nothing is opened here: the address is recorded (Engine.OpenedUrls) and printed.</summary>
        public static void OpenURL(string url)
        {
            Engine.RecordOpenedUrl(url);
            Console.Out.WriteLine("OpenURL: " + url);
        }

        /// <summary>Asks the host to stop (Engine.QuitRequested).</summary>
        public static void Quit()
        {
            // Only the first call raises quitting; the process keeps running until the host acts
            // on Engine.QuitRequested, whereas Unity ends the player.
            if (!Engine.QuitRequested)
            {
                Engine.QuitRequested = true;
                quitting?.Invoke();
            }
        }
    }
}
