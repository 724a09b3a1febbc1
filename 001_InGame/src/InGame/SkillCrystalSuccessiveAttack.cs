/*
 * Makes the player attack the cell ahead a random number of times. If no enemy can be reached
 * there, the player swings at air the same number of times instead.
 */
namespace InGame
{
    using System;
    using System.Collections;

    public class SkillCrystalSuccessiveAttack : SkillBase
    {
        public SkillCrystalSuccessiveAttack(BrateVo.DotRike.Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var player = sender as Player;
            Assert.IsNotNull(player);

            // The count is drawn between Value1 and Value2 and raised to at least 1, so a draw of
            // 0 or less still gives one strike.
            var n = Math.Max(1, Utils.RandomRange(this.Value1, this.Value2, sys.Random));
            var enemy = sys.FindEnemy(sender.Loc.Forward(sender.Dir));
            if (enemy != null && player.IsReachAttack(player.Dir, sys.Floor))
            {
                for (var i = 0; i < n; i++)
                {
                    // Stops once the enemy's HP reaches zero, so a defeated enemy is not struck
                    // again by the remaining strikes.
                    if (enemy.Hp <= 0)
                    {
                        break;
                    }

                    yield return ProcPlayerDirectAttack.Run(player, enemy, sys);
                }
            }
            else
            {
                for (var i = 0; i < n; i++)
                {
                    yield return ProcPlayerSwing.Run(player, sys);
                }
            }
        }
    }
}
