/*
 * Heals HP with a heal effect and sound, either on the user (Use) or on the character that was hit
 * (Hit). Run plays the effect and waits for frame 52. CureHpInternal then either heals Value1 HP
 * or, when a player at full HP drinks a potion with room left, raises maximum HP instead.
 * Subclasses call CureHpInternal to share this rule.
 */
namespace InGame
{
    using WelneLio;
    using WelneLio.Randoms;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// 回復スキル
    /// </summary>
    public class SkillCure : SkillBase
    {
        public SkillCure(Skill skill, SkillOwner skillOwner)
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

        /// <summary>
        /// 最大HP吸収できるか判別
        /// </summary>
        /// <param name="target">target</param>
        /// <returns>判別</returns>
        private bool CanIncreaseMaxHp(CharacterBase target)
        {
            // True while max HP is below its cap, so there is room for at least one point.
            return target.MaxHp < target.MaxHpUpperLimit;
        }

        /// <summary>
        /// 最大HP吸収/抽出されるか判別
        /// </summary>
        /// <param name="target">target</param>
        /// <returns>判別</returns>
        private bool ShouldIncreaseMaxHp(CharacterBase target)
        {
            // All four must hold: full HP, the target is the player, max HP is under its upper
            // limit, and the owner is a potion item. Otherwise normal healing applies.
            return
                target.IsFullHp &&
                target is Player &&
                this.CanIncreaseMaxHp(target) &&
                Owner.CauseType == CauseType.ItemPotion;
        }

        /// <summary>
        /// 最大HPの増加分を引く
        /// </summary>
        /// <param name="random">random</param>
        /// <returns>増加分</returns>
        private int DrawMaxHpIncrement(RandomBase random)
        {
            // Chances of 90, 9 and 1 percent map to index 0, 1 or 2, which gives +1, +2 or +3. If
            // no choice is made, the result falls back to 1.
            int idx;
            if (Utils.ChooseWithPercent(new int[] { 90, 9, 1 }, random, out idx))
            {
                return idx + 1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// 最大HPを増加
        /// </summary>
        /// <param name="target">target</param>
        /// <param name="sys">sys</param>
        private void IncreaseMaxHp(CharacterBase target, MainSystem sys)
        {
            Assert.IsTrue(this.CanIncreaseMaxHp(target));
            // The increment is capped at the remaining headroom: MaxHp 198 with a limit of 199 and
            // a draw of 3 gives 1. The same amount is then healed, so current HP stays full.
            var maxHpInc = Math.Max(0, Math.Min(DrawMaxHpIncrement(sys.Random), target.MaxHpUpperLimit - target.MaxHp));
            target.IncreaseMaxHp(maxHpInc);
            target.HealHp(maxHpInc);
            sys.Message(string.Format(DungeonPage.SkillMaxHpUpFormat, target.Name, MessageManager.MessageHeal(maxHpInc)));
        }

        /// <summary>
        /// HP回復処理本体
        /// </summary>
        /// <param name="target">対象</param>
        /// <param name="hpAmount">回復値</param>
        /// <param name="sys">システム</param>
        /// <returns>コルーチン</returns>
        protected IEnumerator CureHpInternal(CharacterBase target, int hpAmount, MainSystem sys)
        {
            if (ShouldIncreaseMaxHp(target))
            {
                IncreaseMaxHp(target, sys);
            }
            else
            {
                // The message and the popup use hpAmount as given, and both come before HealHp
                // applies it.
                sys.Msg.Cure(target, hpAmount);
                yield return EffectAnim.PopupCureValue(target, hpAmount);
                target.HealHp(hpAmount);
            }
        }

        private IEnumerator Run(CharacterBase target, MainSystem sys)
        {
            using (var effect = SSEffect.GetHeal(target))
            {
                effect.Play();
                sys.Play(SoundEffects.EffectCure);
                // Healing lands at frame 52 of the effect; the final wait lets the rest of the
                // animation finish before the using block disposes it.
                yield return effect.WaitAnimation(52);
                yield return this.CureHpInternal(target, this.Value1, sys);
                yield return effect.WaitAnimation();
            }
        }
    }
}
