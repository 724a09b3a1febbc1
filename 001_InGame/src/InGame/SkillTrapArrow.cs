/*
 * A trap fires an arrow from the first wall to the sender's right back across the floor, at the
 * first character in its path. The arrow always hits when Value4 is 1, and otherwise hits with the
 * dungeon's trap-arrow probability. A hit deals random damage between Value1 and Value2. A miss
 * drops one item with id Value3 on the target's cell and shows a miss popup.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillTrapArrow : SkillBase
    {
        private bool IsAlwaysHit => Value4 == 1;

        public SkillTrapArrow(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        { }

        /// <summary>
        /// Steps one cell at a time toward dir until it reaches a wall cell. It returns src itself
        /// when src is already a wall.
        /// </summary>
        private Loc FindWallLoc(Loc src, Dir dir, Floor floor)
        {
            var loc = src;
            while (!floor.IsWallCell(loc))
                loc = loc.Forward(dir);
            return loc;
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var rightDir = sender.Dir.Right();
            var launchLoc = FindWallLoc(sender.Loc, rightDir, sys.Floor);
            var reverseRightDir = rightDir.Opposite();
            // The range is int.MaxValue, so the search from the wall goes on until it finds a
            // character. The assertion expects one to be there.
            var findResult = sys.FindFrontCharacter(launchLoc, reverseRightDir, int.MaxValue);
            Assert.IsNotNull(findResult.Target);

            var characterStandPosDist = Config.GetCharacterStandPositionOffset();
            var launchPosition = launchLoc.ToPosition() + characterStandPosDist;
            var impactPosition = findResult.DestinationLoc.ToPosition() + characterStandPosDist;
            sys.Play(SoundEffects.EnemyShotArrow);
            // The launch point is clamped relative to the impact point, so the arrow starts within
            // the screen.
            launchPosition = Utils.ClampInScreen(impactPosition, launchPosition);
            yield return CAction.ShootArrow(launchPosition, impactPosition, reverseRightDir, 1);
            if (IsAlwaysHit || sys.IsFire(sys.DungeonSettingMaster.TrapArrowHitProbability))
            {
                sys.PlaySeDamage(findResult.Target, isPlayerDamage: false);
                int damage = SkillBase.RandomRangeDamage(Value1, Value2, sys.Random);
                yield return DamageFixed(findResult.Target, damage, sender, sys);
            }
            else
            {
                sys.DropItemToFloor(Value3, 1, findResult.DestinationLoc);
                yield return EffectAnim.PopupMiss(findResult.Target);
            }
        }
    }
}
