namespace MapGenerator
{
    /// <summary>
    /// Map dimensions in cells.
    /// </summary>
    public struct Size
    {
        public int Width { get; }
        public int Height { get; }

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
