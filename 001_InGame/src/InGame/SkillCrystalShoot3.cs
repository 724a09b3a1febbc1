/*
 * Fires three crystal arrows at once: one straight along the player's facing and one turned a step
 * to each side. Use finds the nearest enemy on each of the three lines, hands each result to
 * ShootSingle and runs all three coroutines together through sys.Parallel. ShootSingle plays the
 * arrow flight. If that line has a target, it rolls the hit chance and then either deals fixed
 * damage based on Value1 or pops up a miss.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using System.Linq;

    public class SkillCrystalShoot3 : SkillBase
    {
        /// <summary>
        /// Arrow sprite index; SkillCrystalThroughShoot3 passes the same value to
        /// ShootArrowAnimation.
        /// </summary>
        public const int ArrowImageId = 4;

        public SkillCrystalShoot3(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        private IEnumerator ShootSingle(Player player, FindFrontResult findFrontResult, MainSystem sys)
        {
            var dir = findFrontResult.Dir;
            var target = findFrontResult.Target;
            // With no target, the arrow flies to the destination with the hit flag false and
            // nothing else happens.
            if (target == null)
            {
                yield return ProcPlayerShoot.ShootArrowAnimation(player, findFrontResult.DestinationLoc, false, dir, ArrowImageId);
            }
            else
            {
                var dstLoc = findFrontResult.DestinationLoc;
                yield return ProcPlayerShoot.ShootArrowAnimation(player, dstLoc, true, dir, ArrowImageId);
                // The hit chance comes from the dungeon settings through IsFire, and Value1 is the
                // strength fed to the crystal arrow damage formula.
                if (sys.IsFire(sys.DungeonSettingMaster.PlayerArrowHitProbability))
                {
                    var val = Value1;
                    var damage = DamageCalculator.CalcEnemyCrystalArrowDamage(player, val, target, sys.Random);
                    sys.PlaySeDamage(target);
                    yield return this.DamageFixed(target, damage, player, sys);
                }
                else
                {
                    sys.Play(SoundEffects.PlayerArrowMiss);
                    yield return EffectAnim.PopupMiss(target);
                }
            }
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var player = (Player)sender;
            sys.Play(SoundEffects.PlayerShotArrow);
            // Lines are ordered anticlockwise, straight, clockwise, so neighbouring entries are
            // neighbouring directions.
            FindFrontResult[] results = {
                sys.FindFrontEnemy(player.Loc, player.Dir.Anticlockwise(1), int.MaxValue),
                sys.FindFrontEnemy(player.Loc,  player.Dir, int.MaxValue),
                sys.FindFrontEnemy(player.Loc, player.Dir.Clockwise(1), int.MaxValue),
            };
            // When two neighbouring lines found the same enemy, the later entry's target is
            // cleared, so that line still shows an arrow flying but deals no hit. Each entry is
            // compared only with the one just before it, after that one has already been adjusted.
            for (int i = 1; i < results.Length; i++)
            {
                if (results[i - 1].Target != null && results[i - 1].Target == results[i].Target)
                {
                    results[i] = new FindFrontResult(results[i].Type, results[i].DestinationLoc, results[i].PrevDestinationLoc, null);
                }
            }

            // All three shots play together, and the method resumes only once the parallel
            // coroutine ends.
            yield return
                sys.Parallel(results.Select(e => ShootSingle(player, e, sys)).ToArray());

            // Returns the player to the walk pose after shooting.
            player.PlayWalk();
        }
    }
}
