using System.Collections.Generic;

namespace BrateVo.Drama
{
    /// <summary>
    /// A drama laid out for a view of the given size: its pages, shown one after another.
    /// </summary>
    public class Drama
    {
        public string Title { get; }
        public int Width { get; }
        public int Height { get; }
        public IReadOnlyList<DramaPage> Pages { get; }

        public Drama(string title, int width, int height, IReadOnlyList<DramaPage> pages)
        {
            Title = title;
            Width = width;
            Height = height;
            Pages = pages;
        }
    }

    /// <summary>
    /// One page of a drama: who speaks, with which face, and what.
    /// </summary>
    public class DramaPage
    {
        public string Actor { get; }
        public string Face { get; }
        public string Text { get; }

        public DramaPage(string actor, string face, string text)
        {
            Actor = actor;
            Face = face;
            Text = text;
        }
    }
}
