/*
 * Changes only SkillExecuteType, to TargetSelection. Everything else is inherited from SkillBase.
 */
namespace InGame
{
    /// <summary>
    /// アイテム鑑定判別スキル
    /// </summary>
    public class SkillIdentifyItem : SkillBase
    {
        public override SkillExecuteType SkillExecuteType { get { return SkillExecuteType.TargetSelection; } }

        public SkillIdentifyItem(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

    }
}
