/*
 * Fires one arrow along a FindFrontResult computed by the caller, then plays the flight animation.
 * With no target, the arrow drops at the fall tile. With a target, PlayerSureAttack always hits;
 * otherwise a hit roll decides. A hit deals damage; a miss drops the arrow on the target's tile
 * and shows a miss. The record stores the original arrow id and the cause type, not this single
 * arrow.
 */
using System;
using System.Collections;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class ActPlayerShoot : ActPlayerBase
    {
        private DungeonItem _arrowItem;
        private ShootArrowCauseType _shootArrowCauseType;
        private int _originalArrowItemId;
        private FindFrontResult _shootResult;

        public ActPlayerShoot(Player player, DungeonItem arrowItem, ShootArrowCauseType shootArrowCauseType, int originalArrowItemId, FindFrontResult shootResult) : base(player)
        {
            // Only a single arrow (Value 1) is accepted.
            Assert.IsTrue(arrowItem.IsArrow && arrowItem.Value == 1);
            _arrowItem = arrowItem;
            _shootArrowCauseType = shootArrowCauseType;
            _originalArrowItemId = originalArrowItemId;
            _shootResult = shootResult;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            sys.Play(SoundEffects.PlayerShotArrow);            
            var targetLoc = _shootResult.DestinationLoc;
            var target = _shootResult.Target;
            
            // The third argument tells the animation whether there is a target at the end.
            yield return ProcPlayerShoot.ShootArrowAnimation(Player, targetLoc, target != null, Player.Dir, _arrowItem.ImageId);
            Player.PlayWalk();
            
            if (target == null)
            {
                // free-position矢は手前に落ちる.
                var fallLoc = _shootResult.FallLoc;
                // The dropped arrow is created with isChecked false.
                var content = FieldItemFactory.CreateWithDiscovered(_arrowItem, fallLoc, Player.IsBlindness, isChecked: false);
                sys.DropItemToFloor(fallLoc, content);
            }
            else if (_arrowItem.HasAbility(AbilityType.PlayerSureAttack) || sys.IsFire(sys.DungeonSettingMaster.PlayerArrowHitProbability))
            {
                int damage = DamageCalculator.CalcEnemyArrowDamage(Player, _arrowItem, target, sys.Random);
                // Metal bodies take at most 1: damage 7 becomes 1, and 0 stays 0.
                if (target.IsMetalBody()) damage = Math.Min(1, damage);
                sys.Msg.Damage(Actor, target, damage);
                sys.PlaySeDamage(target);
                // A hitting arrow is not dropped back onto the floor.
                yield return Proc.DirectDamage(Player, target, damage, false, CauseType.PlayerArrowAttack, sys);
            }
            else
            {
                // A missed arrow lands on the target's tile, not the fall tile.
                var content = FieldItemFactory.CreateWithDiscovered(_arrowItem, targetLoc, Player.IsBlindness, isChecked: false);
                sys.DropItemToFloor(targetLoc, content);                
                sys.Play(SoundEffects.PlayerArrowMiss);
                yield return EffectAnim.PopupMiss(target);
            }
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(PlayerActType.ShootArrow, Player.Dir, _originalArrowItemId, (int) _shootArrowCauseType);
        }   
    }
}
