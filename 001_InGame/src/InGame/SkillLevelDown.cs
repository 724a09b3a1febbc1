/*
 * Lets an enemy take one level from a player. Apply plays the skill animation, then runs the
 * lowering effect in parallel with the sender's return to walking. A player above level 1 then
 * loses a level, and the enemy gains the lost experience as a bonus. Any other target only gets
 * the not-working log.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillLevelDown : SkillBase
    {
        public SkillLevelDown(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
        {
            sys.Play( SoundEffects.EnemyDemonLevelDown );
            sender.PlaySkill( sender.Dir );
            yield return sender.WaitAnimation( 12 );
            yield return sys.Parallel( 
                SSEffect.Lower( target ),
                RestoreWalk( sender ) );

            if (target is Player player && player.LevelValue > 1)
            {
                // The experience amount returned by ForceLevelDown becomes the enemy's exp bonus;
                // the message reads LevelValue afterwards, so it shows the new, lower level.
                var acquiredExp = player.ForceLevelDown( sys.MasterGetter.PlayerExpTable, sys.Random );
                sender.IncreaseExpBonus( acquiredExp );
                sys.Message( string.Format( DungeonPage.SkillLevelDownFormat, player.Name, player.LevelValue ) );
                sys.Play( SoundEffects.EffectSleep );
                yield return new WaitForSeconds( 0.5f );
            }
            else
            {
                yield return LogNotWorking( sys );
            }
        }

        /// <summary>
        /// Waits with WaitAnimation(-1) and only then switches to the walk animation, so walking
        /// starts after that wait completes.
        /// </summary>
        private IEnumerator RestoreWalk( CharacterBase target )
        {
            yield return target.WaitAnimation( -1 );
            target.PlayWalk();
        }
    }
}
