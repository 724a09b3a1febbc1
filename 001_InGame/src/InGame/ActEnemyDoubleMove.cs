/*
 * Moves an enemy two cells in one act that uses two act counts, animating it frame by frame in
 * Update instead of a coroutine. The constructor precomputes the start, middle and end positions
 * and a z value for each leg. Update moves along the first leg during the first half of the
 * duration and the second leg during the second half, changing facing and visibility where the
 * legs meet. A non-boss enemy whose whole move can be skipped finishes on the first Update call,
 * and OnFinished then commits the final cell.
 */
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 敵が2マス分移動する。
    /// </summary>
    public class ActEnemyDoubleMove : ActEnemyBase
    {
        private Loc _oneLoc;
        private Loc _twoLoc;
        private Loc _playerNextLoc;
        private float _elapsed;
        private float _duration;
        /// <summary>
        /// Each leg gets half of the total duration: with a duration of 0.4, each leg lasts 0.2
        /// seconds.
        /// </summary>
        private float _durationHalf;
        private Vector3 _srcPosition;
        private Vector3 _medPosition;
        private Vector3 _dstPosition;
        private float _onePositionZ;
        private float _twoPositionZ;

        public override int ConsumptionActCount { get { return 2; } }
        public override bool ShouldSaveInterruptionData { get { return false; } }

        /// <summary>
        /// _isFirst guards the one-time setup on the first Update call, and _isTwoFirst guards the
        /// facing and visibility change when the second leg begins.
        /// </summary>
        bool _isFirst = true;
        bool _isTwoFirst = true;

        public ActEnemyDoubleMove(Enemy enemy, Loc oneLoc, Loc twoLoc, Loc playerNextLoc, float duration) : base(enemy)
        {
            // The path must be contiguous: the enemy's cell neighbours the first cell, and the
            // first cell neighbours the second.
            Assert.IsTrue(enemy.Loc.IsNeighbor(oneLoc));
            Assert.IsTrue(oneLoc.IsNeighbor(twoLoc));

            _oneLoc = oneLoc;
            _twoLoc = twoLoc;
            _playerNextLoc = playerNextLoc;
            _duration = duration;
            _durationHalf = duration / 2.0f;

            _srcPosition = enemy.Loc.ToPosition();
            _medPosition = _oneLoc.ToPosition();
            _dstPosition = _twoLoc.ToPosition();

            // Each leg gets its own z value, computed from that leg's start and end cells and
            // passed to Utils.Lerp for that leg only.
            _onePositionZ = GetMovingPositionZ(enemy.Loc, _oneLoc);
            _twoPositionZ = GetMovingPositionZ(_oneLoc, _twoLoc);
        }

        public override bool IsManualUpdate()
        {
            return true;
        }

        public override void OnFinished(MainSystem sys)
        {
            // The actor's logical cell changes only here, after the animation. Update therefore
            // still sees the starting cell in Actor.Loc on its first call.
            Actor.UpdateLoc(_twoLoc);
        }

        bool CanSkipMoveAnimation(MainSystem sys)
        {
            // Bosses always play the full animation. Other enemies skip it only when MainSystem
            // allows skipping both legs, judged against the player's next cell.
            if (Enemy.IsBoss)
            {
                return false;
            }

            if (sys.CanSkipEnemyMoveAnimation(Actor.Loc, _oneLoc, _playerNextLoc) &&
                sys.CanSkipEnemyMoveAnimation(_oneLoc, _twoLoc, _playerNextLoc))
            {
                return true;
            }

            return false;
        }

        public override void Update(MainSystem sys)
        {
            if (_isFirst)
            {
                _isFirst = false;
                // Facing for the first leg is set even when skipping, and the skip branch
                // immediately overwrites it with the second leg's facing so the enemy ends facing
                // its last step.
                Actor.PlayWalk(Actor.Loc.Toward(_oneLoc));

                if (CanSkipMoveAnimation(sys))
                {
                    Actor.PlayWalk(_oneLoc.Toward(_twoLoc));
                    _runFinished = true;
                    return;
                }
                else
                {
                    Actor.Visible = sys.IsVisibleFromPlayer(_oneLoc, _playerNextLoc);
                }
            }

            // With duration 0.4 and half 0.2, elapsed 0.1 puts the first leg at rate 0.5, and
            // elapsed 0.3 puts the second leg at rate (0.3 - 0.2) / 0.2 = 0.5.
            _elapsed += Time.deltaTime;

            if (_elapsed < _durationHalf)
            {
                var rate = _elapsed / _durationHalf;
                Actor.Position = Utils.Lerp(_srcPosition, _medPosition, rate, _onePositionZ);
            }
            else
            {
                if (_isTwoFirst)
                {
                    _isTwoFirst = false;
                    Actor.PlayWalk(_oneLoc.Toward(_twoLoc));
                    Actor.Visible = sys.IsVisibleFromPlayer(_twoLoc, _playerNextLoc);
                }

                var rate = (_elapsed - _durationHalf) / _durationHalf;
                Actor.Position = Utils.Lerp(_medPosition, _dstPosition, rate, _twoPositionZ);

                // The last frame's rate can pass 1, so once elapsed reaches the duration the
                // position snaps exactly to the destination.
                if (_elapsed >= _duration)
                {
                    _runFinished = true;
                    Actor.Position = _dstPosition;
                }
            }
        }
    }
}
