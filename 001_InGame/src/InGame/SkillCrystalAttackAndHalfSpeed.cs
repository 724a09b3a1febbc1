/*
 * A player attack that can slow the enemy in front. If an enemy is in front and reachable, the
 * player attacks it directly and may then apply HalfSpeed to it; otherwise the player swings at
 * empty space.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 攻撃してHalfSpeed付与。
    /// ProcPlayerSwing、ProcPlayerDirectAttackを使用してるので、パンチに近いです。
    /// </summary>
    public class SkillCrystalAttackAndHalfSpeed : SkillBase
    {
        public SkillCrystalAttackAndHalfSpeed(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var player = (Player)sender;
            var target = sys.FindEnemy(sender.Front());

            if (target != null && player.IsReachAttack(player.Dir, sys.Floor))
            {
                int oldHp = target.Hp;
                yield return ProcPlayerDirectAttack.Run(player, target, sys);

                // HalfSpeed is applied only if the target survived and its HP changed, so the hit
                // landed. It must also not already have HalfSpeed, and sys.IsFire(Value2) must
                // pass. IsFire is checked last, so no roll is made when an earlier condition
                // fails.
                if (
                    target.Hp > 0 &&
                    target.Hp != oldHp &&
                    !(target.IsStatus(StatusType.HalfSpeed)) &&
                    sys.IsFire(Value2)
                )
                {
                    // Value1 becomes the value of the SnackBreadHalfSpeed skill that is applied to
                    // the target.
                    var skill = new Skill(SkillType.SnackBreadHalfSpeed, Value1);
                    SkillHalfSpeed effect = new SkillHalfSpeed(skill, Owner);
                    yield return effect.Use(target, sys);
                }
            }
            else
            {
                yield return ProcPlayerSwing.Run(player, sys);
            }
        }
    }
}
