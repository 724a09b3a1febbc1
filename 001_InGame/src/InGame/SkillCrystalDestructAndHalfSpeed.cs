/*
 * Runs the shared self-destruct blast and, once it finishes, halves the speed of the enemies next
 * to the sender. All of the speed changes run in parallel.
 */
using System;
using System.Collections;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalDestructAndHalfSpeed : SkillCrystalDestructBase
    {
        public SkillCrystalDestructAndHalfSpeed(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            yield return DestructInternal(sender, sys);
            yield return HalfSpeedToNeighborEnemies(sender, sys);
        }

        IEnumerator HalfSpeedToNeighborEnemies(CharacterBase sender, MainSystem sys)
        {
            // Neighbours are collected only after the blast completes, from the sender's location
            // at that moment.
            var neighborEnemies = sys.CollectNeighborEnemies(sender.Loc);

            // Sorts by row ascending, and within a row by column descending. For example, (1,3),
            // (0,5), (1,2) become (0,5), (1,3), (1,2), and this is the order handed to Parallel.
            Array.Sort(neighborEnemies, (a, b) =>
            {
                if (a.Row == b.Row) return -a.Col.CompareTo(b.Col);
                return a.Row.CompareTo(b.Row);
            });

            var funcs = (neighborEnemies
                .Select(
                    x => new SkillHalfSpeed(new Skill(SkillType.HalfSpeed, Value3, 0, 0), Owner).Use(x, sys))
                .ToArray());

            yield return sys.Parallel(funcs);
        }
    }
}
