/*
 * Swaps the places of the player and the character the skill hits. Hit turns away self-targets
 * with a message, shows a resist popup when the target's Resistance2 guard succeeds, and does
 * nothing for senders that are not the Player. It then sends multi-cell (IsQuad) targets to
 * SwapQuad and every other target to Swap. Both paths play a pair of WarpEffect rings, wait 30
 * frames, move the characters while the effect is still running, and then wait for the rest of the
 * animation. SwapQuad can stop early without moving anyone if the landing area is blocked.
 */
using System;
using System.Collections;
using System.Linq;
using Debug = UnityEngine.Debug;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillSwapLoc : SkillBase
    {
        public SkillSwapLoc(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        { }

        /// <summary>
        /// Returns the smallest row gap and the smallest column gap between the player's cell and
        /// any cell in the enemy's Quad(). The two gaps are found separately, so they can come from
        /// different cells. Example: player at (5,5) and quad cells (7,7),(7,8),(8,7),(8,8) give
        /// (2,2).
        /// </summary>
        Tuple<int, int> DistanceQuad(CharacterBase player, CharacterBase quadEnemy)
        {
            var srcLoc = player.Loc;
            var minRowDistance = int.MaxValue;
            var minColDistance = int.MaxValue;
            var quadLocs = quadEnemy.Loc.Quad();
            foreach (var loc in quadLocs)
            {
                minRowDistance = Math.Min(minRowDistance, Math.Abs(srcLoc.Row - loc.Row));
                minColDistance = Math.Min(minColDistance, Math.Abs(srcLoc.Col - loc.Col));
            }
            return Tuple.Create(minRowDistance, minColDistance);
        }

        IEnumerator Swap(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            // Only a Player sender with a single-cell target reaches this path, because Hit
            // filters out the other cases.
            Assert.IsTrue(sender is Player && !target.IsQuad);
            using (var effect1 = new WarpEffect(sender))
            using (var effect2 = new WarpEffect(target))
            {
                effect1.Play();
                effect2.Play();
                sys.Play(SoundEffects.EffectReplacement);
                // The positions are exchanged 30 frames into the warp, so the characters jump
                // while the rings are still playing.
                yield return effect1.WaitAnimation(30);
                var srcDstLoc = sender.Loc;
                var targetDstLoc = target.Loc;
                sender.UpdateLoc(targetDstLoc);
                target.UpdateLoc(srcDstLoc);
                // The previous room is looked up from the player's saved old cell, since
                // sender.Loc has already changed by this point.
                var prevRoom = sys.FindRoom(srcDstLoc);
                var player = sender;
                sys.UpdateSpotlight(player.Loc);
                sys.UpdateEnemyVisible();
                var room = sys.FindRoom(player.Loc);
                // Room entry events fire only when the player lands in a room that is not null and
                // differs from the one it left. The trailing false is passed to both calls.
                if (room != null && room != prevRoom)
                {
                    sys.OnRoomEntering(room, player.Loc, false);
                    sys.OnRoomEntered(room, player.Loc, false);
                }

                yield return effect1.WaitAnimation();
            }
        }

        IEnumerator SwapQuad(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            Assert.IsTrue(sender is Player && target.IsQuad);
            // The swap happens only when both characters are in the same room, and nothing is
            // animated otherwise.
            if (!sys.Floor.IsSameRoom(sender.Loc, target.Loc))
                yield break;
            var quadEnemy = target as Enemy;
            if (quadEnemy == null)
                yield break;

            var distance = DistanceQuad(sender, quadEnemy);
            var reverseDir = quadEnemy.Toward(sender);
            var senderLoc = sender.Loc;
            var quadEnemyLoc = quadEnemy.Loc;
            var drowRowSign = Math.Sign(quadEnemyLoc.Row - senderLoc.Row);
            var dropColSign = Math.Sign(quadEnemyLoc.Col - senderLoc.Col);
            // Per axis, the enemy's anchor cell is pulled toward the player by the gap minus one,
            // and then moved two cells along reverseDir. Example: anchor (7,7), player (5,5) and
            // gaps (2,2) give (6,6) before that forward step. Max(0, …) keeps the pull from
            // reversing when a gap is 0.
            var srcMoveLoc = new Loc(quadEnemyLoc.Row - drowRowSign * Math.Max(0, distance.Item1 - 1),
                                     quadEnemyLoc.Col - dropColSign * Math.Max(0, distance.Item2 - 1)).
                                     Forward(reverseDir, 2);
            // The player is moved from its own cell in the direction opposite reverseDir, by the
            // larger of the two gaps.
            var dstMoveLoc = senderLoc.Forward(reverseDir.Opposite(), Math.Max(distance.Item1, distance.Item2));

            // The cells the enemy would cover at its new place are scanned before any effect
            // plays. The swap is cancelled if another enemy stands there or if any of those cells
            // is a wall ('#').
            var sendMoveScan = sys.ScanFloor(srcMoveLoc.Quad());
            if (sendMoveScan.Enemies.Any(e => quadEnemy != e))
                yield break;
            if (sendMoveScan.Cells.Any(c => c == '#')) //壁
                yield break;

            using (var effect1 = new WarpEffect(sender))
            using (var effect2 = new WarpEffect(quadEnemy))
            {
                effect1.Play();
                effect2.Play();
                yield return effect1.WaitAnimation(30);
                sender.UpdateLoc(dstMoveLoc);
                quadEnemy.UpdateLoc(srcMoveLoc);
                // Unlike Swap, the rings are moved to the new positions, so the rest of the
                // animation plays at the destinations.
                effect1.SetPosition(sender);
                effect2.SetPosition(quadEnemy);
                yield return effect1.WaitAnimation(-1);
            }

            //特殊マスでの瞬間移動
            if (!quadEnemy.CanMoveWater && sendMoveScan.Cells.Any(c => c == '~'))
            {
                // The scan used here was taken before the move and covers the enemy's new
                // footprint. The enemy is warped away if that footprint holds a '~' cell and it
                // cannot move on water.
                yield return sys.Warp(quadEnemy);
            }
        }

        public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            Assert.IsTrue(sender != null && target != null);
            // Hitting oneself only shows a message and skips the resist roll.
            if (sender == target)
            {
                yield return sys.MessageWithWait(TermDefinition.DungeonPage.NothingHappened);
                yield break;
            }

            // The resist roll uses sys.Random and runs before the sender check, so a non-player
            // sender can still show the resist popup.
            if (target.Guard(AbilityType.Resistance2, sys.Random))
            {
                yield return EffectPopupResist(target, sys);
                yield break;
            }

            if(!(sender is Player)){
                // プレイヤーじゃない場合何もしない
                yield break;
            }

            if (target.IsQuad)
            {
                yield return SwapQuad(sender, target, sys);
            }
            else
            {
                yield return Swap(sender, target, sys);
            }
        }

        /// <summary>
        /// Two replacement effect objects that draw a ring around a character. _front is placed at
        /// the depth of the character's row and _back at the depth of the row above it (Loc offset
        /// -1,0), so the two layers sit on either side of the sprite. Every call passes the pair to
        /// both objects, except WaitAnimation.
        /// </summary>
        class WarpEffect : IDisposable
        {
            SSEffectObject _front;
            SSEffectObject _back;
            const int AnimationNoRingBack = 0;
            const int AnimationNoRingFront = 1;

            public WarpEffect(CharacterBase character)
            {
                _front = SSEffect.GetReplacement(character.ActualPosition);
                _back = SSEffect.GetReplacement(character.ActualPosition);
                SetPosition(character);
            }

            public void Dispose()
            {
                _front.Dispose();
                _back.Dispose();
            }

            public void Play()
            {
                _front.Play(AnimationNoRingFront);
                _back.Play(AnimationNoRingBack);
            }

            public void SetPosition(CharacterBase character)
            {
                _front.SetPositionXY(character.ActualPosition);
                _back.SetPositionXY(character.ActualPosition);
                _front.SetPositionZ(character.Loc.ToPosition().z);
                _back.SetPositionZ((character.Loc + new Loc(-1, 0)).ToPosition().z);
            }

            /// <summary>
            /// Waits only on _front, on the assumption that both layers share its timing. The
            /// default of -1 is passed through unchanged.
            /// </summary>
            public IEnumerator WaitAnimation(int frameCount = -1)
            {
                return _front.WaitAnimation(frameCount);
            }
        }
    }
}
