/*
 * Plays the player's attempted step while shadow-bound. An empty-action sound plays, the player
 * turns and animates toward the intended direction without moving, and a waited message shows. The
 * record keeps that direction.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class ActPlayerMoveButShadowbind : ActPlayerBase
    {
        private Dir _moveDir;

        public ActPlayerMoveButShadowbind(Player player, Dir moveDir) : base(player)
        {
            _moveDir = moveDir;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            sys.Play(SoundEffects.EffectEmptyAction);
            // Only the animation faces the direction; the position is not changed.
            Player.PlayWalk(_moveDir);
            yield return sys.MessageWithWait(string.Format(TermDefinition.DungeonPage.PlayerMoveButShadowbind, Player.Name));
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(PlayerActType.MoveButShadowbind, _moveDir, 0);
        }
    }
}
