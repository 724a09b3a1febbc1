/*
 * A playlist whose category is fixed when it is made, while its name and track list are filled in
 * by callers.
 */
using System.Collections.Generic;

namespace WelneLio.Audio
{
    public class PlayList : IPlayList
    {
        public string Name { get; set; }

        public string Category { get; }

        public IList<Track> Tracks { get; } = new List<Track>();

        public PlayList(string category)
        {
            Category = category;
        }

        public override string ToString() => Name;
    }
}
