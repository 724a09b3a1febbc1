/*
 * Plays the opening cutscene of a dungeon: a blue fairy NPC walks in from five cells away, two
 * opening dramas play around the player's eating action, and the fairy takes a final step.
 * RunEventAsync hands the iterator to sys.OpeningAsync with the token given at construction. The
 * same token reaches every wait and move. If the run is cancelled, the player is left walking and
 * facing bottom-left.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    // ダンジョン開始イベント
    public class DungeonOpeningEvent
    {
        private Player _player;
        private CancellationToken _ct;
        public DungeonOpeningEvent(Player player, CancellationToken ct)
        {
            _player = player;
            _ct = ct;
        }

        private CharacterBase CreateNpc(int imageId, MainSystem sys)
        {
            // First() throws if there are no enemy masters; the entry only feeds NpcFactory, which
            // gets an empty name and Loc.Zero.
            var enemyMaster = sys.Masters.Enemys.First();
            return NpcFactory.Create(imageId, "", Loc.Zero, enemyMaster, sys.Masters.DungeonSettingMaster);
        }

        private CharacterBase CreateBlueFairy(MainSystem sys)
        {
            return CreateNpc(1, sys);
        }

        private CharacterBase CreatePinkFairy(MainSystem sys)
        {
            return CreateNpc(0, sys);
        }

        private CharacterBase CreateQueen(MainSystem sys)
        {
            return CreateNpc(2, sys);
        }

        private CharacterBase CreateWitch(MainSystem sys)
        {
            return CreateNpc(3, sys);
        }

        /// <summary>
        /// 指定秒数待つ。
        /// </summary>
        private IEnumerator Wait(float seconds, CancellationToken ct)
        {
            // Seconds become whole milliseconds, truncated, e.g. 0.3 gives 300 ms; a cancelled ct
            // cancels the delay task.
            yield return Task.Delay(new TimeSpan(0, 0, 0, 0, (int)(seconds * 1000f)), ct);
        }

        private IEnumerator MoveBy(InGame.CharacterBase target, Loc delta, CancellationToken ct)
        {
            // Moves by a relative offset from the target's current Loc.
            return CAction.MoveCharacterWithSyncCamera(target, target.Loc, target.Loc + delta, ct);
        }

        /// <summary>
        /// ダンジョン開始時イベント演出を再生する。
        /// キャンセル時はプレイヤーを左下向きの歩行状態に戻す。
        /// </summary>
        public Task RunEventAsync(MainSystem sys)
        {
            // The continuation runs when the task completes, and only a cancelled task resets the
            // player's pose.
            return sys.OpeningAsync(ct => RunEventIterator(sys, ct), _ct).Then(t =>
            {
                if (t.IsCanceled)
                {
                    _player.UpdateDir(Dir.BottomLeft);
                    _player.PlayWalk();
                }
            });
        }
        
        private IEnumerator RunEventIterator(MainSystem sys, CancellationToken ct)
        {
            // The using block disposes the fairy when the iterator ends, including early disposal
            // of the iterator, which runs the finally block.
            using (var blue = CreateBlueFairy(sys))
            {
                yield return Wait(2, ct);
                // Placed five cells away on the first Loc coordinate only after the 2 s wait.
                blue.UpdateLoc(_player.Loc + new Loc(-5, 0));

                yield return MoveBy(blue, new Loc(4, 0), ct);

                yield return Wait(1, ct);
                yield return sys.PlayOpeningDrama(20, ct);
                yield return Wait(1, ct);

                sys.Play(SoundEffects.PlayerEating);
                yield return _player.ActionEat(Dir.TopLeft);
                yield return Wait(1, ct);
                _player.UpdateDir(Dir.BottomLeft); _player.PlayWalk();
                yield return sys.PlayOpeningDrama(21, ct);

                // 表示順
                var z = _player.PositionZ;
                // The fairy starts at -5, moves +4 then +1 and ends on the player's own Loc; the
                // 0.1 z offset set first decides which of the two is drawn on top.
                blue.SetPositionZ(z + 0.1f);
                yield return Wait(0.3f, ct);
                yield return MoveBy(blue, new Loc(1, 0), ct);
                yield return Wait(1, ct);
            }
        }
    }
}
