/*
 * Warps the player through sys.WarpStairsRoom; the sender is asserted to be the player.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using System.Collections;

    public class SkillCrystalWarpStairsRoom : SkillBase
    {
        public SkillCrystalWarpStairsRoom(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            yield return sys.WarpStairsRoom((Player)sender);
        }
    }
}
