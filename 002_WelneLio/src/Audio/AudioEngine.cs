namespace WelneLio.Audio
{
    /// <summary>
    /// What actually makes sound: it starts one track at a time and hands back its voice.
    /// </summary>
    public abstract class AudioEngine
    {
        public abstract AudioVoice Play(Track track, float volume);
    }

    /// <summary>
    /// One playing track.
    /// </summary>
    public abstract class AudioVoice
    {
        /// <summary>
        /// The factor on the track's own volume.
        /// </summary>
        public abstract float Volume { get; set; }

        /// <summary>
        /// False once the track has ended or has been stopped.
        /// </summary>
        public abstract bool IsPlaying { get; }

        public abstract void Stop();
    }
}
