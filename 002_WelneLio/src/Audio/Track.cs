using System;

namespace WelneLio.Audio
{
    /// <summary>
    /// One clip, by its resource path, with its volume, the point it starts from and how often it
    /// plays.
    /// </summary>
    public class Track
    {
        public string Path { get; }

        public float Volume { get; }

        public TimeSpan Start { get; }

        public LoopCount Loop { get; }

        public Track(string path, float volume, TimeSpan start) : this(path, volume, start, LoopCount.Once)
        {
        }

        public Track(string path, float volume, TimeSpan start, LoopCount loop)
        {
            Path = path;
            Volume = volume;
            Start = start;
            Loop = loop;
        }
    }
}
