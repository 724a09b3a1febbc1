/*
 * Tries to transform each target chosen by the room-wide SkillApplyInRoom base into the specific
 * enemy whose id is Value1, by calling Proc.TryTransformEnemySpecifically.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalEnemyTransformationToTargetInRoom : SkillApplyInRoom
    {
        public SkillCrystalEnemyTransformationToTargetInRoom(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Apply(CharacterBase target, MainSystem sys)
        {
            var enemyId = Value1;
            yield return Proc.TryTransformEnemySpecifically(target, enemyId, sys);
        }
    }
}
