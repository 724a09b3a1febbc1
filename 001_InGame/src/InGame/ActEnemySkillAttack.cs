/*
 * Runs an enemy's skill against a target, using an override skill from the constructor instead of
 * the enemy's own skill when one is given. IsInvalid rejects the act when the active skill cannot
 * apply to a player target at its cell, or when a stored target cell no longer matches the target.
 * Run turns toward the target, shows the invoke message, and plays a motion and sound chosen by
 * the skill motion type. It then applies the override skill if present, or else the enemy's skill.
 */
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    /// <summary>
    /// 敵スキル攻撃用Act
    /// </summary>
    public class ActEnemySkillAttack : ActEnemyBase
    {
        CharacterBase _target;
        Loc? _targetLoc;   // 保持されていたらその場所にターゲットが存在している必要あり
        bool _isKeep;
        public override bool IsKeepEvenIfActorDead { get { return _isKeep; } }
        SkillBase _skill;

        public ActEnemySkillAttack(Enemy enemy, CharacterBase target, Loc? targetLoc, SkillBase skill = null) : base(enemy)
        {
            Assert.IsNotNull(enemy);
            Assert.IsNotNull(target);
            _target = target;
            _targetLoc = targetLoc;
            _skill = skill;
            // _isKeep keeps the act if the actor dies mid-run, and is cleared once the skill has
            // been applied.
            _isKeep = true;

        }
        // スキル攻撃有効判定
        public override bool IsInvalid()
        {
            // スキルオーバーライド時
            if(_skill != null)
            {
                // Only player targets are checked against the skill; any other target passes this
                // step.
                var player = _target as Player;
                if (player != null && 
                    !_skill.IsValidApply(player, player.Loc))
                {
                    return true;
                }
            }
            // スキルオーバーライドでない時
            else if(Enemy.Skill != null)
            {
                var player = _target as Player;
                if (player != null &&
                    !Enemy.Skill.IsValidApply(player, player.Loc))
                {
                    return true;
                }
            }

            // With no stored cell this returns false, so a null targetLoc skips the position check
            // entirely.
            return _targetLoc.HasValue && _targetLoc.Value != _target.Loc;
            // base.IsInvalidはチェックしない。
        }
        IEnumerator RunAct(Act act, MainSystem sys)
        {
            // Drives a nested act by calling UpdateAct once per frame until it reports finished,
            // letting this coroutine wait on that act.
            while (!act.IsFinished)
            {
                act.UpdateAct(sys);
                yield return null;
            }
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // スキル無効化ならTargetLocは保持されていない
            if(_targetLoc != null)
                Assert.IsTrue(_targetLoc.Value == _target.Loc);

            Actor.TurnAround(_target);

            var msg = Enemy.SkillInvokeMessage;
            if (!string.IsNullOrEmpty(msg))
            {
                // The invoke message is a format string that takes the enemy's name as its first
                // argument.
                sys.Message(string.Format(msg, Enemy.Name));
            }

            if (Enemy.SkillMotionType == SkillMotionType.Directional)
            {
                // The sound is chosen by image id; ids not listed play no sound before the
                // directional motion.
                switch (Enemy.ImageId)
                {
                    case 2: // サキュバス
                    case 35: // ドッペルゲンガー
                        sys.Play(SoundEffects.EnemySuccubusSkill);
                        break;
                    case 3: // フェアリー
                    case 31: // 夢食い聖女
                        sys.Play(SoundEffects.EnemyFairySkill);
                        break;
                }
                yield return Actor.ActionSkill(Actor.Dir);
            }
            else if (Enemy.SkillMotionType == SkillMotionType.Pretense)
            {
                // The steal sound plays only for the two listed skill ids; the pretense motion
                // runs as a nested ActEnemyAttackPretense either way.
                if ((int)Enemy.Skill.SkillId == 4401 || // 棄てられしバッグ アイテムの盗み
                    (int)Enemy.Skill.SkillId == 4402 ) // 叡智は手先の器用さから アイテムと装備の盗み
                {
                    sys.Play(SoundEffects.EnemySteal);
                }
                yield return RunAct(new ActEnemyAttackPretense(Enemy, _target), sys);
            }

            if (_skill == null)
            {
                yield return Enemy.Skill.Apply(Enemy, _target, sys);
            }
            else
            {
                yield return _skill.Apply(Enemy, _target, sys);
            }
            _isKeep = false;
        }
    }
}
