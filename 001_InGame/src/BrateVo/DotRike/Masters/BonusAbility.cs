namespace BrateVo.DotRike
{
    /// <summary>
    /// An extra ability drawn for an item, with the rank it was drawn at.
    /// </summary>
    public class BonusAbility
    {
        public int CorrectedRank { get; private set; }

        public Ability Ability { get; set; }

        public BonusAbility(int correctedRank, Ability ability)
        {
            CorrectedRank = correctedRank;
            Ability = ability;
        }
    }
}
