using System.Collections.Generic;

namespace BrateVo.DotRike
{
    public class GiftMaster
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        public IEnumerable<RewardItem> Items { get; private set; }

        public GiftGuideInfo GiftGuideInfo { get; private set; }
    }

    /// <summary>
    /// Who hands the gift over, and what they say.
    /// </summary>
    public class GiftGuideInfo
    {
        public string Actor { get; private set; }

        public string Message { get; private set; }
    }
}
