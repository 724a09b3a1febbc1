/*
 * Plays a confused enemy swinging in a fixed direction rather than at a target, and no branch
 * deals damage. Run picks the sound and animation by attack motion type and ends every path with
 * the walk animation; motion types without a case do only that. Arrow users shoot only when the
 * line ahead ends in a wall, and the arrow then lands as a floor item.
 */
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike;
using System.Collections;

namespace InGame
{
    /// <summary>
    /// 混乱でやみくもに武器を振り回す動き
    /// </summary>
    public class ActEnemyConfusionSwing : ActEnemyBase
    {
        /// <summary>
        /// Direction of the swing, given by the caller and applied to the animation or to the arrow
        /// search.
        /// </summary>
        private Dir _dir;

        public ActEnemyConfusionSwing(Enemy enemy, Dir dir) : base(enemy)
        {
            _dir = dir;
        }

        private IEnumerator ShootArrowEnemy(Enemy enemy, Loc wallLoc, Loc allowFallingLoc, MainSystem sys)
        {
            enemy.UpdateDir(_dir);
            yield return ActEnemyShootArrowAttack.Anim_ShootArrow(enemy, wallLoc);
            // One arrow item is dropped at the fall location taken from the search result, not at
            // the wall location.
            sys.DropItemToFloor(sys.DungeonSettingMaster.EnemyArrowItemId, 1, allowFallingLoc);
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            switch (Enemy.AttackMotionType)
            {
                case EnemyAttackMotionType.Sword:
                case EnemyAttackMotionType.NonDeathSword:
                case EnemyAttackMotionType.MaouSword:
                case EnemyAttackMotionType.Tentacles:
                case EnemyAttackMotionType.Tongue:
                case EnemyAttackMotionType.JumpAttack:
                    sys.Play(SoundEffects.EnemyAttackSwing);
                    Enemy.PlayAttack(_dir);
                    yield return Enemy.WaitAnimation();
                    break;
                case EnemyAttackMotionType.Body:
                    sys.Play(SoundEffects.EnemyBodyAttack);
                    Enemy.PlayAttack(_dir);
                    yield return Enemy.WaitAnimation();
                    break;
                case EnemyAttackMotionType.Arrow:
                    // Searches ahead in _dir using StrategyValue1; when the search does not end at
                    // a wall, nothing is shot and only the walk animation follows.
                    var findResult = sys.FindFrontCharacter(Enemy.Loc, _dir, Enemy.StrategyValue1);
                    if (findResult.IsWallCollided) // 壁にぶつかったとき、矢を落下させる
                        yield return ShootArrowEnemy(Enemy, findResult.DestinationLoc, findResult.FallLoc, sys);
                    break;
                case EnemyAttackMotionType.Slash3:
                case EnemyAttackMotionType.Slash5:
                    Enemy.UpdateDir(_dir);
                    // Without RopeSnake, the full attack plays, with a second swing sound at the
                    // additional hit frame. With RopeSnake, only a single slash animation and one
                    // sound play. Slash3 adds a stance animation first in both cases.
                    if (!Enemy.IsStatus(StatusType.RopeSnake))
                    {
                        if (Enemy.AttackMotionType == EnemyAttackMotionType.Slash3)
                            yield return Enemy.PlayOneShotKamae();
                        sys.Play(SoundEffects.EnemyAttackSwing);
                        Enemy.PlayAttack();
                        yield return Enemy.WaitAnimation(Enemy.AnimParams.AdditionalAttackHitStartFrameNo);
                        // 追加の一撃部分を効果音のみで表現
                        sys.Play(SoundEffects.EnemyAttackSwing);
                        yield return Enemy.WaitAnimation();
                    }
                    else
                    {
                        if (Enemy.AttackMotionType == EnemyAttackMotionType.Slash3)
                            yield return Enemy.PlayOneShotKamae();
                        sys.Play(SoundEffects.EnemyAttackSwing);
                        Enemy.PlaySlashAttack();
                        yield return Enemy.WaitAnimation();
                    }
                    break;
                case EnemyAttackMotionType.MaouBody:
                    sys.Play(SoundEffects.EnemyAttackSwing);
                    Enemy.PlayAttack(_dir);
                    yield return Enemy.WaitAnimation();
                    break;
            }
            Enemy.PlayWalk();
        }
    }
}
