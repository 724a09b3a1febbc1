// Stand-in for the Unity engine: SystemInfo (this machine), AudioSource/AudioClip playback state, AudioListener, and
// AndroidJavaObject/AndroidJavaClass (there is no Java here: objects construct, calls do nothing and return defaults).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>
        /// Gives this machine's network name, whereas Unity reports the hardware model of the
        /// device.
        /// </summary>
        public static string deviceModel => Environment.MachineName;

        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public sealed class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        static AudioListener()
        {
            Engine.Resetting += () => s_Volume = 1f;
        }

        public static float volume
        {
            get => s_Volume;
            set => s_Volume = Mathf.Clamp01(value);
        }
    }

    /// <summary>Keeps its clip and settings; a clip "plays" for its length in game time (no sound is made).</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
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

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        /// <summary>
        /// Only stores what is set and never advances while playing; in Unity it is the playback
        /// position in seconds.
        /// </summary>
        public float time { get; set; }

        public bool isPlaying => !m_Paused && m_EndTime >= 0 && (m_Loop || Time.timeAsDouble < m_EndTime);

        public void Play()
        {
            m_Paused = false;
            m_EndTime = Time.timeAsDouble + ((object)m_Clip == null ? 0f : m_Clip.length);
        }

        public void Stop()
        {
            m_Paused = false;
            m_EndTime = -1;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default;

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default;

        public FieldType GetStatic<FieldType>(string fieldName) => default;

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
