/*
 * Uses a random potion from the current dungeon's drop list. It picks an ItemMaster, builds that
 * potion's skill with the same Owner through SkillFactory, and forwards Use or Hit to it.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using System.Collections;
    using UnityEngine;
    using System.Collections.Generic;
    using System;

    public class SkillRandomPotion : SkillBase
    {
        public SkillRandomPotion( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        private ItemMaster RandomChooseItemMasterOrNull( MainSystem sys )
        {
            // 自身を除外
            var excludeSet = new HashSet<int>( Values );
            return sys.RandomChooseCurrentDungeonDropItemOrNull( 
                ItemCategoryType.Potion, 
                itemMaster => excludeSet.Contains( itemMaster.Id ) );
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            var drop = RandomChooseItemMasterOrNull( sys );
            if ( drop == null )
            {
                // With no candidate potion, both paths end silently, with no not-working log.
                yield break;
            }

            SkillBase skill = SkillFactory.Create( drop.Skill, Owner );
            yield return skill.Use( sender, sys );
        }

        public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            var drop = RandomChooseItemMasterOrNull( sys );
            if (drop == null)
            {
                yield break;
            }

            SkillBase skill = SkillFactory.Create( drop.Skill, Owner );
            yield return skill.Hit( sender, target, sys );
        }
    }
}
