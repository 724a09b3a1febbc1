namespace WelneLio.Audio
{
    /// <summary>
    /// How often a track plays: once, or without end.
    /// </summary>
    public readonly struct LoopCount
    {
        public static readonly LoopCount Once = new LoopCount(false);

        public static readonly LoopCount Infinity = new LoopCount(true);

        public bool IsInfinity { get; }

        private LoopCount(bool isInfinity)
        {
            IsInfinity = isInfinity;
        }
    }
}
