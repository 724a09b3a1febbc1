/*
 * Fires a piercing arrow. One animation flies to a point 100 tiles ahead, then each target in
 * array order gets its own hit roll. A hit deals damage; a miss shows a popup. Unlike the single
 * shot, this act never drops an arrow. It is recorded as a normal ShootArrow with the original
 * arrow id.
 */
using System;
using System.Collections;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 貫通射撃行動.
    /// プレイヤーの行動.
    /// </summary>
    public class ActPlayerShootThrough : ActPlayerBase
    {
        private CharacterBase[] _targets;
        private DungeonItem _arrowItem;
        private ShootArrowCauseType _shootArrowCauseType;
        private int _originalArrowItemId;

        public ActPlayerShootThrough(Player player, CharacterBase[] targets, DungeonItem arrowItem, ShootArrowCauseType shootArrowCauseType, int originalArrowItemId) : base(player)
        {
            // Only a single arrow is accepted, and the target array must not be null.
            Assert.IsTrue(arrowItem.IsArrow && arrowItem.Value == 1);
            Assert.IsNotNull(targets);
            _targets = targets;
            _arrowItem = arrowItem;
            _shootArrowCauseType = shootArrowCauseType;
            _originalArrowItemId = originalArrowItemId;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // A point 100 tiles ahead, so the animation runs past every target. The animation is
            // told there is no hit target.
            var targetLoc = Player.Loc.Forward(Player.Dir, 100);
            
            sys.Play(SoundEffects.PlayerShotArrow);            
            yield return ProcPlayerShoot.ShootArrowAnimation(Player, targetLoc, false, Player.Dir, _arrowItem.ImageId);
            Player.PlayWalk();

            // Each target rolls separately, so some can be hit and others missed. An empty array
            // plays only the animation.
            for (var i = 0; i < _targets.Length; ++i)
            {
                var target = _targets[i];
                
                if (_arrowItem.HasAbility(AbilityType.PlayerSureAttack) || sys.IsFire(sys.DungeonSettingMaster.PlayerArrowHitProbability))
                {
                    int damage = DamageCalculator.CalcEnemyArrowDamage(Player, _arrowItem, target, sys.Random);
                    // Metal bodies take at most 1 damage, as with the single shot.
                    if (target.IsMetalBody()) damage = Math.Min(1, damage);
                    sys.Msg.Damage(Actor, target, damage);
                    sys.PlaySeDamage(target);
                    yield return Proc.DirectDamage(Player, target, damage, false, CauseType.PlayerArrowAttack, sys);
                }
                else
                {
                    sys.Play(SoundEffects.PlayerArrowMiss);
                    yield return EffectAnim.PopupMiss(target);                    
                }
            }
        }
        
        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(PlayerActType.ShootArrow, Player.Dir, _originalArrowItemId, (int)_shootArrowCauseType);
        }
    }
}
