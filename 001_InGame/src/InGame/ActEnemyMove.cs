/*
 * Moves an enemy one cell as a manually updated act. The first frame turns the enemy and either
 * finishes at once or sets up the tween, later frames slide it, and OnFinished commits the new
 * cell and its visibility.
 */
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// An enemy walks one cell, alongside the player's own step. Its cell changes when the walk ends.
    /// </summary>
    public class ActEnemyMove : ActEnemyBase
    {
        private readonly Loc _playerNextLoc;
        private Vector3 _srcPosition;
        private Vector3 _dstPosition;
        private float _positionZ;
        private float _elapsed;
        private bool _isFirst = true;

        /// <summary>The cell the enemy walks to.</summary>
        public Loc NextLoc { get; private set; }

        public ActEnemyMove(Enemy enemy, Loc to, Loc playerNextLoc) : base(enemy)
        {
            NextLoc = to;
            _playerNextLoc = playerNextLoc;
            // The target is recorded on the enemy as soon as the act is made, before any frame
            // runs.
            enemy.UpdateNextLoc(to);
        }

        public override bool IsManualUpdate()
        {
            return true;
        }

        public override void Update(MainSystem sys)
        {
            if (_isFirst)
            {
                _isFirst = false;
                Actor.PlayWalk(Actor.Loc.Toward(NextLoc));
                // Out of the player's sight the enemy just arrives.
                if (Enemy.IsBoss == false && sys.CanSkipEnemyMoveAnimation(Actor.Loc, NextLoc, _playerNextLoc))
                {
                    // Skipping leaves Position untouched, but the cell still changes in
                    // OnFinished.
                    _runFinished = true;
                    return;
                }
                Actor.Visible = sys.IsVisibleFromPlayer(NextLoc, _playerNextLoc);
                _srcPosition = Actor.Loc.ToPosition();
                _dstPosition = NextLoc.ToPosition();
                _positionZ = GetMovingPositionZ(Actor.Loc, NextLoc);
            }

            _elapsed += Time.deltaTime;
            var duration = Config.WalkingDuration;
            // For example, if the duration were 0.2 and each frame took 0.05 seconds, the ratio
            // would go 0.25, 0.5, 0.75 and then 1.0, at which point the branch below snaps the
            // enemy to the target and ends the run.
            Actor.Position = Utils.Lerp(_srcPosition, _dstPosition, _elapsed / duration, _positionZ);
            if (_elapsed >= duration)
            {
                Actor.Position = _dstPosition;
                _runFinished = true;
            }
        }

        public override void OnFinished(MainSystem sys)
        {
            base.OnFinished(sys);
            Actor.UpdateLoc(NextLoc);
            // Visibility is judged again from where the player stands now, not from the cell
            // passed in at creation.
            Actor.Visible = sys.IsVisibleFromPlayer(NextLoc, sys.Player.Loc);
        }
    }
}
