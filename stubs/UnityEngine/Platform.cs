// Stand-in for the Unity engine: SystemInfo (this machine), AudioSource/AudioClip playback state, AudioListener, and
// AndroidJavaObject/AndroidJavaClass (there is no Java here: objects construct, calls do nothing and return defaults).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop,
    }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        public static string deviceModel => Environment.MachineName;

        public static string deviceName => Environment.MachineName;

        public static string deviceUniqueIdentifier => unsupportedIdentifier;

        public static DeviceType deviceType => DeviceType.Desktop;

        public static string operatingSystem => RuntimeInformation.OSDescription;

        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public static int processorCount => Environment.ProcessorCount;

        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();

        public static string graphicsDeviceName => "none";
    }

    public sealed class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        static AudioListener()
        {
            Engine.Resetting += () =>
            {
                s_Volume = 1f;
                pause = false;
            };
        }

        public static float volume
        {
            get => s_Volume;
            set => s_Volume = Mathf.Clamp01(value);
        }

        public static bool pause { get; set; }
    }

    /// <summary>Keeps its clip and settings; a clip "plays" for its length in game time (no sound is made).</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        [NonSerialized] private double m_EndTime = -1;
        [NonSerialized] private bool m_Paused;

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => m_Pitch;
            set => m_Pitch = value;
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool mute
        {
            get => m_Mute;
            set => m_Mute = value;
        }

        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public float time { get; set; }

        public float spatialBlend { get; set; }

        public int priority { get; set; } = 128;

        public bool isPlaying => !m_Paused && m_EndTime >= 0 && (m_Loop || Time.timeAsDouble < m_EndTime);

        public void Play()
        {
            m_Paused = false;
            m_EndTime = Time.timeAsDouble + ((object)m_Clip == null ? 0f : m_Clip.length);
        }

        public void PlayDelayed(float delay)
        {
            Play();
            m_EndTime += delay;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_Paused = false;
            m_EndTime = -1;
        }

        public void Pause() => m_Paused = true;

        public void UnPause() => m_Paused = false;
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        internal string ClassName { get; }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default;

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default;

        public FieldType Get<FieldType>(string fieldName) => default;

        public void Set<FieldType>(string fieldName, FieldType val)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName) => default;

        public void SetStatic<FieldType>(string fieldName, FieldType val)
        {
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
