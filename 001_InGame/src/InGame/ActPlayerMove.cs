/*
 * Walks the player one cell as a coroutine act. It then commits the cell, tells the main system,
 * and deals with what lies on the new cell by taking an item or queuing follow-up acts.
 */
using System.Collections;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// The player walks one cell. The walk ends on the new cell: what lies there is picked up, a mimic shows
    /// itself and a tip is read.
    /// </summary>
    public class ActPlayerMove : ActPlayerBase
    {
        private readonly Dir _dir;
        private readonly Loc _srcLoc;
        private readonly Loc _dstLoc;

        public Loc NextLoc => _dstLoc;

        public ActPlayerMove(Player player, Dir dir) : base(player)
        {
            _dir = dir;
            // Both cells are fixed when the act is created, so the walk starts from the player's
            // cell at that moment.
            _srcLoc = player.Loc;
            _dstLoc = player.Loc.Forward(dir);
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            Player.PlayWalk(_dir);
            var src = _srcLoc.ToPosition();
            var dst = _dstLoc.ToPosition();
            var z = GetMovingPositionZ(_srcLoc, _dstLoc);
            var duration = Config.WalkingDuration;
            var elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                Player.Position = Utils.Lerp(src, dst, elapsed / duration, z);
                Player.SyncCameraPosition();
                yield return null;
            }
            // The cell changes only after the tween loop ends, so OnPlayerMoved and the lookups
            // below see the new cell.
            Player.UpdateLoc(_dstLoc);
            sys.OnPlayerMoved(_srcLoc, _dstLoc);

            var fieldItem = sys.FindFieldItem(_dstLoc);
            if (fieldItem != null)
            {
                if (fieldItem.Item.IsMimic)
                {
                    // A mimic is not picked up; its encounter is queued as a separate act.
                    sys.AddAct(new ActPlayerEncounterMimic(Player, fieldItem));
                }
                else
                {
                    TakeFieldItem(fieldItem, sys);
                }
            }

            var fieldTips = sys.FindFieldTips(_dstLoc);
            if (fieldTips != null)
            {
                sys.AddAct(new ActPlayerShowTips(Player, fieldTips));
            }
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            // Only the direction is recorded, so a replay repeats the step from wherever the
            // player stands.
            return new PlayerActRecord(PlayerActType.Move, _dir);
        }
    }
}
