/*
 * Tries to transform each target chosen by the room-wide SkillApplyInRoom base. A Value1 of 0
 * selects a whole transformation, and any other value selects a partial one.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalEnemyTransformationInRoom : SkillApplyInRoom
    {
        public SkillCrystalEnemyTransformationInRoom(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Apply(CharacterBase target, MainSystem sys)
        {
            var type = Value1 == 0 ? EnemyTransformationType.Whole : EnemyTransformationType.Partial;
            yield return Proc.TryTransformEnemy(target, type, sys);
        }
    }
}
