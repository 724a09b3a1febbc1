/*
 * When the sender is a Player, plays the curse effect with the badness sound, curses their
 * equipment after 60 frames, and then waits for the effect to finish. For any other sender it does
 * nothing.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class SkillTrapCurse : SkillBase
    {
        public SkillTrapCurse(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        { }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var senderPlayer = sender as Player;
            if(senderPlayer != null)
            {
                using (var effect = SSEffect.GetCurse(senderPlayer))
                {
                    effect.Play(-1);
                    sys.Play(SoundEffects.EffectBadness);
                    // The equipment is cursed partway through the effect, and the second wait lets
                    // the animation finish before the using block disposes it.
                    yield return effect.WaitAnimation(60);
                    yield return Proc.CurseEquipment(senderPlayer, sys);
                    yield return effect.WaitAnimation();
                }
            }
            
        }
    }
}
