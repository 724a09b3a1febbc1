/*
 * Gives the sender an experience bonus of Value1 as a status, with a rise effect and sounds. If
 * the sender already has that status, it only shows a message.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalExpBonus : SkillBase
    {
        public SkillCrystalExpBonus(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        private int ExpBonus
        {
            get { return Value1; }
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            // An existing ExpBonus status is neither stacked nor refreshed.
            if (sender.IsStatus(StatusType.ExpBonus))
            {
                sys.Message(string.Format(TermDefinition.SkillCrystal.ExpBonus_AlreadyExpBonusStatusFormat, sender.Name));
            }
            else
            {
                sys.Play(SoundEffects.EffectStatusRise);
                yield return SSEffect.Rise(sender);
                sys.Play(SoundEffects.EffectGoodness2);
                // The status parameters are Status.MaximumEffectiveTurns followed by the bonus
                // amount.
                sender.ApplyStatus(StatusType.ExpBonus, new StatusParams(new [] { Status.MaximumEffectiveTurns, ExpBonus}));
                sys.Message(string.Format(TermDefinition.SkillCrystal.ExpBonus_ApplyFormat, sender.Name, ExpBonus));
            }
            // Both branches end with the same 1.3-second wait.
            yield return new WaitForSeconds(1.3f);
        }

    }
}
