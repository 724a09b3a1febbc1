namespace BrateVo.DotRike
{
    public class TrapMaster
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string ImageName { get; private set; }

        public Skill Skill { get; private set; }

        public SkillType SkillId => Skill == null ? SkillType.None : Skill.Id;

        /// <summary>
        /// Percent chance that the trap goes off when stepped on.
        /// </summary>
        public int FireProbability { get; private set; }

        /// <summary>
        /// Percent chance that the trap breaks instead of working.
        /// </summary>
        public int FailureProbability { get; private set; }
    }
}
