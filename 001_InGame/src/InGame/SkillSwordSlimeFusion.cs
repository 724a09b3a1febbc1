/*
 * Makes an adjacent enemy fuse with the sender into a new enemy. Apply stops unless the target is
 * next to the sender and is the enemy registered at its own cell. It then lunges the sender toward
 * the target and runs a smoke effect in parallel with Appear. Appear hides the sender, kills the
 * target, places the enemy with master id Value1 at the target's cell and facing, and kills the
 * sender half a second later.
 */
using System;
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillSwordSlimeFusion : SkillBase
    {
        public SkillSwordSlimeFusion(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        { }

        public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
        {
            if (!sender.Loc.IsNeighbor(target.Loc))
                yield break;
            if(target != sys.FindEnemy(target.Loc))
                yield break;
            // The lunge stops at a z depth that depends on where the target is. When the target is
            // on a lower row (larger Row), it is the target's z minus SSCharacter's threshold;
            // otherwise it is the sender's usual attack z.
            Func<float> getThresholdZ = () =>
            {
                if (sender.Loc.Row < target.Loc.Row)
                    return target.Loc.ToPosition().z - SSCharacter.GetThresholdZ();
                return CharacterUtils.GetAttackPositionZ(sender);
            };
            var targetPos = Utils.SubstituteZ(target.Position, getThresholdZ());
            sender.PlaySkill(sender.Dir);
            sys.Play(SoundEffects.EnemyBodyAttack);
            yield return CAction.Move(sender, 0.2f, targetPos);
            yield return new WaitForSeconds(0.23f);
            var enemyId = Value1;
            yield return sys.Parallel(
                SSEffect.Smoke(target.ActualPosition),
                Appear(sender, target, enemyId, target.Loc, target.Dir, sys)
                );
        }

        IEnumerator Appear(Enemy sender, CharacterBase target, int fusionAfterEnemyMasterId, Loc loc, Dir dir, MainSystem sys)
        {
            // The name is cached before the sender is faded and later killed, so the message can
            // still use it.
            var senderName = sender.Name;
            sys.Play(SoundEffects.EnemySlimeFusion);
            yield return new WaitForSeconds(0.2f);
            sender.SetAlpha(0);
            target.OnDied(DeathCauseType.System, isItemDropPromised: false, sys); // 消えたのを見せるためにここで消す
            var setEnemy = sys.PlaceEnemy(fusionAfterEnemyMasterId, loc, dir, isEvent: false);
            // The message appears only if PlaceEnemy returned an enemy, but the sender is removed
            // either way.
            if (setEnemy != null)
                sys.Message(string.Format(TermDefinition.DungeonPage.SkillSwordSlimeFusionFormat, senderName, setEnemy.Name));
            yield return new WaitForSeconds(0.5f);
            sender.OnDied(DeathCauseType.System, isItemDropPromised: false, sys);
        }
    }
}
