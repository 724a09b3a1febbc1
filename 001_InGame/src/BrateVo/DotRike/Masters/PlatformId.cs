namespace BrateVo.DotRike
{
    /// <summary>
    /// An id on one store or game service (product, achievement, leaderboard).
    /// </summary>
    public class PlatformId
    {
        public string ItemId { get; private set; }

        public ClientPlatformType Platform { get; private set; }
    }
}
