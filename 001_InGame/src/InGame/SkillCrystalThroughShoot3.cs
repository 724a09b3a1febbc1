/*
 * Fires three piercing arrows, one straight ahead and one a step to each side, that pass through
 * every enemy on their line. All three arrow flights play first, in parallel, to a point 100 cells
 * out. Only after that are the enemies on the three lines collected, merged without duplicates,
 * sorted by squared distance from the player and damaged one at a time, nearest first.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using System.Linq;

    public class SkillCrystalThroughShoot3 : SkillBase
    {
        public SkillCrystalThroughShoot3(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var player = (Player)sender;
            sys.Play(SoundEffects.PlayerShotArrow);
            // This order only affects the animations; the order of damage is set by distance
            // further down.
            var dirs = new Dir[] { player.Dir, player.Dir.Clockwise(1), player.Dir.Anticlockwise(1) };
            yield return
                sys.Parallel(
                    dirs.Select(e =>
                        ProcPlayerShoot.ShootArrowAnimation(player, player.Loc.Forward(e, 100), false, e, SkillCrystalShoot3.ArrowImageId)).ToArray());

            player.PlayWalk();

            // target収集
            var targetEnemies =
                dirs.SelectMany(e => sys.CollectFrontEnemyThroughToEdge(player.Loc, e)).Distinct()
                    .OrderBy(e => e.Loc.SquareDistance(player.Loc))
                    .ToArray();

            // Each enemy rolls its own hit chance. Distinct leaves an enemy that lies on two lines
            // in the list only once, so it is rolled and damaged once.
            foreach (var target in targetEnemies)
            {
                if (sys.IsFire(sys.DungeonSettingMaster.PlayerArrowHitProbability))
                {
                    var val = Value1;
                    var damage = DamageCalculator.CalcEnemyCrystalArrowDamage(player, val, target, sys.Random);
                    sys.PlaySeDamage(target);
                    yield return this.DamageFixed(target, damage, sender, sys);
                }
                else
                {
                    sys.Play(SoundEffects.PlayerArrowMiss);
                    yield return EffectAnim.PopupMiss(target);
                }
            }
        }
    }
}
