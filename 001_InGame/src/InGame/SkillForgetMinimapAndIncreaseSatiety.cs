/*
 * Use plays a bad-effect sound, clears the minimap and shows its message. It then raises the
 * sender's satiety by Value1 through SkillBread.RecoverySatiety and waits half a second before
 * finishing.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillForgetMinimapAndIncreaseSatiety : SkillBase
    {
        public SkillForgetMinimapAndIncreaseSatiety(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            // エフェクト（なし）
            sys.Play(SoundEffects.EffectBadness);
            sys.ForgetMinimap();
            sys.Message(TermDefinition.DungeonPage.SkillForgetMinimap);
            var satiety = Value1;
            SkillBread.RecoverySatiety(sender, sys, satiety);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
