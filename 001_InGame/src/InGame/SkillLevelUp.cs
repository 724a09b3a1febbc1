/*
 * Raises a player one level through the experience table, on the sender for Use or on the target
 * through Hit. Non-players and players already at PlayerMaxLevel only get the not-working log.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;

    public class SkillLevelUp : SkillBase
    {
        public override bool IsEffective( CharacterBase target )
        {
            return base.IsEffective( target );
        }

        public SkillLevelUp( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            if (sender is Player)
            {
                var tbl = sys.MasterGetter.PlayerExpTable;
                var beforeLevelValue = sender.LevelValue;
                // The level rises only below tbl.PlayerMaxLevel; the assert then checks that
                // ForceLevelUp raised LevelValue strictly, and yield break skips the not-working
                // log.
                if (beforeLevelValue < tbl.PlayerMaxLevel)
                {
                    ( (Player)sender ).ForceLevelUp( tbl, sys.Random );
                    Assert.IsTrue( beforeLevelValue < sender.LevelValue );
                    yield break;
                }
            }
            yield return LogNotWorking( sys );
        }

        public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            return Use( target, sys );
        }
    }
}
