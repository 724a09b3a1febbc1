using System.Collections.Generic;

namespace WelneLio.Audio
{
    /// <summary>
    /// A named list of tracks played one after another, in a category (background music, sound
    /// effects...).
    /// </summary>
    public interface IPlayList
    {
        string Name { get; }

        string Category { get; }

        IList<Track> Tracks { get; }
    }
}
