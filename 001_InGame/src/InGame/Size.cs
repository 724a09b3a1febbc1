/*
 * Float width and height, set only through the constructor; a default Size is zero by zero.
 */
namespace InGame
{
    public struct Size
    {
        public float Width { get; private set; }
        public float Height { get; private set; }

        public Size(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }
}
