namespace BrateVo.DotRike
{
    /// <summary>
    /// A skill of an item, enemy, trap or character: its kind and the values its effect reads.
    /// </summary>
    public class Skill
    {
        public SkillType Id { get; private set; }

        public int[] Values { get; private set; }

        public Skill(SkillType id, params int[] values)
        {
            Id = id;
            Values = values;
        }
    }
}
