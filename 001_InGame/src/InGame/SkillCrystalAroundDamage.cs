/*
 * Damages every enemy next to the user with the MetalBodyDefenseBreak attribute. The neighbours
 * are sorted, each gets its own random Value1–Value2 roll, and a gravity ball at 0.6 scale plays
 * on each enemy, with all of them running in parallel. At frame 50 of each ball, that enemy takes
 * its damage while the ball fades.
 */
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class SkillCrystalAroundDamage : SkillBase
    {
        protected override SkillDamageAttribute DamageAttributes => SkillDamageAttribute.MetalBodyDefenseBreak;

        // ========================================================================

        public SkillCrystalAroundDamage(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

        // ========================================================================
        
        private IEnumerator WaitGravityBall(SSEffectObject effect)
        {
            yield return effect.WaitAnimation(-1);
            effect.SetAlpha(0.0f);
        }

        private IEnumerator DamageInternal(CharacterBase sender, Enemy targetEnemy, int damage, MainSystem sys)
        {
            using (var effect = SSEffect.GetGravityBall(targetEnemy.ActualPosition))
            {
                effect.SetScale(0.6f);
                effect.Play(-1, 0.0f);

                AudioConsumerExtensions.Play(sys, SoundEffects.EnemyGravityAttack);
                yield return effect.WaitAnimation(50);

                yield return sys.Parallel(
                    DamageFixed(targetEnemy, damage, sender, sys),
                    WaitGravityBall(effect));
            }
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            // 周囲の敵
            Enemy[] enemies = sys.CollectNeighborEnemies(sender.Loc);
            // With no neighbours the skill ends at once, with no effect or sound.
            if (enemies.Length == 0)
            {
                yield break;
            }
            
            // Sorts by Row ascending, then by Col descending. For example, (row 1, col 3) comes
            // before (row 1, col 2), which comes before (row 2, col 5). This order fixes which
            // enemy gets which random roll.
            System.Array.Sort(enemies, (a, b) =>
            {
                if (a.Row != b.Row)
                {
                    return a.Row.CompareTo(b.Row);
                }
                
                return -a.Col.CompareTo(b.Col);
            });

            var routines = new List<IEnumerator>();
            for (int i = 0; i < enemies.Length; i++)
            {
                // One roll per enemy, taken in sorted order before any routine starts.
                var damage = RandomRangeDamage(Value1, Value2, sys.Random);
                routines.Add(DamageInternal(sender, enemies[i], damage, sys));
            }

            yield return sys.Parallel(routines.ToArray());

            // 撃破分の経験値を渡すためのメッセージがキューに入っているので吸い上げておく
            while (sys.Msg.HasNextMessage)
            {
                yield return null;
            }
        }
    }
}
