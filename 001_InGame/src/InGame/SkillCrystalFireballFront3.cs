/*
 * Fires fire-attribute fireballs in up to three directions: front-left, front and front-right. A
 * direction is dropped when the first enemy in its line was already claimed by an earlier
 * direction. Each fireball rolls its own damage between Value1 and Value2 and deals it as fixed
 * damage. All shots fly in parallel, and the player returns to the walk pose afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalFireballFront3 : SkillBase
    {
        public SkillCrystalFireballFront3(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override SkillDamageAttribute DamageAttributes
        {
            get { return SkillDamageAttribute.Fire; }
        }

        private Func<CharacterBase, IEnumerator> MakeProcDamageFunc(CharacterBase sender, int damage, MainSystem sys)
        {
            return aTarget =>  DamageFixed(aTarget, damage, sender, sys, true);
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var player = (Player) sender;

            // 前方上位３方向で周囲にいる同じ敵をまとめる
            // 上位からＦｉｒｅｂａｌｌする。
            // 最後に立ち方変更（ターゲットが死んでいても実行する）

            var processed = new HashSet<CharacterBase>();

            var dirs = new List<Dir>();
            foreach (var dir in new[] {player.Dir.Anticlockwise(1), player.Dir, player.Dir.Clockwise(1)})
            {
                // Searches with an unlimited range, so the nearest enemy in that line is found
                // however far away it is.
                var target = sys.FindFrontEnemy(player.Loc, dir, int.MaxValue);
                // A direction with no enemy is never skipped, because the test requires a non-null
                // target. Adding null to the set below is therefore harmless.
                if (target.Target != null && (processed.Contains(target.Target)))
                {
                    continue;
                }
                processed.Add(target.Target);
                dirs.Add(dir);
            }

            yield return sys.Parallel(dirs.Select(dir =>
            {
                // Damage is rolled per direction when ToArray enumerates the Select, so two
                // fireballs can hit for different amounts.
                var damage = RandomRangeDamage(Value1, Value2, sys.Random);
                return new ProcFireball().Shoot(player, dir, MakeProcDamageFunc(player, damage, sys), sys);
            }).ToArray());

            player.PlayWalk();
        }
    }
}
