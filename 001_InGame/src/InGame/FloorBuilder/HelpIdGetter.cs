namespace InGame.FloorBuilder
{
    /// <summary>
    /// Ids as the fixed floors' map files write them.
    /// </summary>
    public static class HelpIdGetter
    {
        /// <summary>First id of the tips masters a fixed floor can hold.</summary>
        const int FixedMapTipsIdBase = 4000;

        /// <summary>
        /// A map file numbers its tips from 1; the tips masters of fixed floors count on from 4000. An id that
        /// already is a master id stays as it is.
        /// </summary>
        public static int ToFixedMapTipsId(int tipsIdInTiled)
        {
            return tipsIdInTiled < FixedMapTipsIdBase ? FixedMapTipsIdBase + tipsIdInTiled : tipsIdInTiled;
        }
    }
}
