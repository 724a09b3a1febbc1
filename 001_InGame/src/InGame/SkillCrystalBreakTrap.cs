/*
 * Removes a share of the floor's traps chosen at random, shows smoke on each one, and then reports
 * whether all of them or only some were broken. Use reads the current traps, and Choose sets the
 * count from the Value1 percentage and picks that many. Run turns each chosen trap into a
 * BreakTrap coroutine, and all of them run in parallel. Each BreakTrap plays smoke alongside
 * BreakTrapSub, which removes the trap after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using WelneLio.Randoms;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalBreakTrap : SkillBase
    {
        public SkillCrystalBreakTrap(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        IEnumerator BreakTrap(FieldTrap fieldTrap, MainSystem sys)
        {
            yield return sys.Parallel(SSEffect.Smoke(fieldTrap.Loc.ToPosition()), BreakTrapSub(fieldTrap, sys));
        }

        IEnumerator BreakTrapSub(FieldTrap fieldTrap, MainSystem sys)
        {
            // The trap is removed 0.5 seconds after the smoke effect starts.
            yield return new WaitForSeconds(0.5f);
            sys.RemoveFieldTrap(fieldTrap);
            // Visibility is refreshed after each single removal, not once after all of them.
            sys.UpdateFieldTrapVisible();
        }

        IEnumerator[] Run(FieldTrap[] fieldTraps, MainSystem sys)
        {
            var list = new List<IEnumerator>();
            for (var i = 0; i < fieldTraps.Length; i++)
            {
                list.Add(BreakTrap(fieldTraps[i], sys));
            }
            return list.ToArray();
        }

        FieldTrap[] Choose(FieldTrap[] fieldTraps, RandomBase random)
        {
            var breakPercent = Value1;
            // The count is floor(traps × percent / 100), clamped between 1 and the trap count. For
            // example, 7 traps at 30 gives 2, 3 traps at 10 gives 0 and then 1, and any percent of
            // 100 or more gives every trap.
            var breakTrapCount = Math.Min(fieldTraps.Length, Math.Max(1, (int) (fieldTraps.Length*breakPercent/((double) 100))));

            return Utils.ChooseN(fieldTraps, breakTrapCount, random);
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var fieldTraps = sys.FieldTraps;
            // With no traps the skill only shows a message and waits, with no sound or effect.
            if (fieldTraps.Length == 0)
            {
                sys.Message(TermDefinition.SkillCrystal.BreakTrap_NoTrap);
                yield return new WaitForSeconds(1.3f);
                yield break;
            }

            var targetTraps = Choose(fieldTraps, sys.Random);
            var funcs = Run(targetTraps, sys);
            sys.Play(SoundEffects.EffectBadness);
            yield return sys.Parallel(funcs);
            // fieldTraps was read before removal, so matching lengths means every trap that
            // existed was broken.
            if (fieldTraps.Length == targetTraps.Length)
            {
                sys.Message(TermDefinition.SkillCrystal.BreakTrap_AllTrapsBroken);
            }
            else
            {
                sys.Message(TermDefinition.SkillCrystal.BreakTrap_SomeTrapsBroken);
            }
            yield return new WaitForSeconds(1.3f);
        }
    }
}
