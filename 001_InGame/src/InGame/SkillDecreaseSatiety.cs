/*
 * Lowers the player's satiety by Value1 at once, with a hunger sound and a message; the sender is
 * asserted to be the player. The coroutine ends without waiting a frame.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;

    /// <summary>
    /// SkillDecreaseSatiety: 食料を消費
    /// </summary>
    public class SkillDecreaseSatiety : SkillBase
    {
        public SkillDecreaseSatiety(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            sys.Play(SoundEffects.PlayerHungry);
            sender.DecreaseSatiety(this.Value1);
            sys.Message(DungeonPage.SkillDecreaseSatiety);
            yield break;
        }
    }
}
