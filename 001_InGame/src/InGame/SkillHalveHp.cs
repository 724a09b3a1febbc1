/*
 * Hit halves the target's HP unless the target's BlockHpHalve ability succeeds on a roll with
 * sys.Random. On success it shows only a resist popup and plays no lowering sound or effect.
 * Otherwise the effect plays before the HP change, followed by a message, a sound and a 0.5 s
 * wait.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillHalveHp : SkillBase
    {
        public SkillHalveHp(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            Assert.IsTrue(sender != null && target != null);

            if (target.Guard(AbilityType.BlockHpHalve, sys.Random))
            {
                yield return EffectPopupResist(target, sys, true);
                yield break;
            }

            sys.Play(SoundEffects.EffectStatusLower);
            yield return SSEffect.Lower(target);

            target.HalveHp();

            sys.Msg.HalveHp(target);

            // SE
            sys.Play(SoundEffects.EffectBadness);

            yield return new WaitForSeconds(0.5f);
        }
    }
}
