/*
 * Heals like SkillCure and, only when the target is the player, also lowers satiety by Value2. Run
 * repeats the parent's effect sequence instead of calling its private Run. It inserts the satiety
 * step between the heal and the end of the animation.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillCureHpAndHunger : SkillCure
    {
        public SkillCureHpAndHunger(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            return this.Run(sender, sys);
        }

        public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            return this.Run(target, sys);
        }

        private IEnumerator Run(CharacterBase target, MainSystem sys)
        {
            using (var effect = SSEffect.GetHeal(target))
            {
                effect.Play();
                sys.Play(SoundEffects.EffectCure);
                yield return effect.WaitAnimation(52);
                yield return this.CureHpInternal(target, this.Value1, sys);
                // Targets other than the player get only the heal; for the player there is a
                // half-second pause, then satiety drops by Value2 and a message is shown.
                if (target is Player)
                {
                    yield return new WaitForSeconds(0.5f);
                    target.DecreaseSatiety(this.Value2);
                    sys.Message(DungeonPage.SkillDecreaseSatiety);
                }

                yield return effect.WaitAnimation();
            }
        }
    }
}
