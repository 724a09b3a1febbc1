/*
 * Lets the player steal an item from the enemy directly ahead and then warps the player away. Use
 * calls the static StealItemAndWarp with isAttack false. Passing true replaces the plain steal
 * animation with a full direct attack. Every path through the routine ends with sys.Warp on the
 * player.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillCrystalStealItemAndWarp : SkillBase
    {
        public SkillCrystalStealItemAndWarp(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            yield return StealItemAndWarp((Player)sender, false, sys);
        }

        public static IEnumerator StealItemAndWarp(Player player, bool isAttack, MainSystem sys)
        {
            var target = sys.FindEnemy(player.Front());
            // If no enemy is ahead, or an attack in the facing direction is blocked, the player
            // swings at nothing and still warps.
            if (target == null || !player.IsReachAttack(player.Dir, sys.Floor))
            {
                yield return ProcPlayerSwing.Run(player, sys);
                yield return sys.Warp(player);
                yield break;
            }

            // The steal result is decided before any animation plays; its message and the item
            // hand-over wait until the animation is done.
            var stealResult = Steal(player, target, 100, sys);
            if (isAttack)
            {
                yield return ProcPlayerDirectAttack.Run(player, target, sys);
            }
            else
            {
                sys.Play(SoundEffects.EnemySteal);
                yield return CharacterUtils.DirectAttackAnimation(player, sys);
                // An enemy in a sleep-family status keeps its pose instead of playing the hit
                // reaction.
                if (!target.IsStatusSleepFamily())
                {
                    yield return target.ActionDamage(target.Dir, false);
                }
                player.PlayWalk(player.Dir, false);
            }

            // Only a Normal result gives an item. BaggageFull and NoItem just show a message, and
            // any other result type shows nothing before the warp.
            if (stealResult.Type == StealResultType.Normal)
            {
                // In the attack path the steal sound has not played yet, so it plays here.
                if (isAttack)
                {
                    sys.Play(SoundEffects.EnemySteal);
                }

                var stolenItem = stealResult.Item;
                // If the player has already identified items of this kind, the stolen copy is
                // identified too, before its name appears in the message.
                if (stolenItem.IsUnidentified && player.ItemIdentificationManager.IsIdentified(stolenItem.MasterId))
                {
                    stolenItem.IdentifyIndirectly();
                }

                sys.Message(string.Format(SkillCrystal.StealItemAndWarp_StoleFormat, target.Name, stolenItem.DisplayNameWithColor));
                sys.AddPlayerItem(stolenItem);
            }
            else if (stealResult.Type == StealResultType.BaggageFull)
            {
                sys.Message(SkillCrystal.StealItemAndWarp_ItemsFull);
            }
            else if (stealResult.Type == StealResultType.NoItem)
            {
                sys.Message(string.Format(SkillCrystal.StealItemAndWarp_NotHaveAnythingFormat, target.Name));
            }

            yield return sys.Warp(player);
        }
    }
}
