/*
 * Food that hurts while it feeds. The player plays a damage action and loses 1 power, then gains
 * satiety like ordinary food and waits half a second.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillMoldyBread : SkillFood
    {
        public SkillMoldyBread( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            Assert.IsTrue( sender is Player );
            sys.Play( SoundEffects.EffectPlayerPowerDamage );
            yield return sender.ActionDamage( sender.Dir, false );

            var power = sender.Power;
            sender.DamagePower( 1 );

            // The power-loss message appears only if DamagePower actually lowered Power; satiety
            // is added and the eating log shown in either case.
            if (power > sender.Power)
            {
                sys.Message( string.Format( DungeonPage.SkillMoldyBread ) );
            }

            sender.IncreaseSatiety( SatietyValue );
            sys.Msg.EatFood( sender.Satiety );
            yield return new WaitForSeconds( 0.5f );
        }
    }
}
