/*
 * An enemy skill that removes one status from the player; the status is given when the skill is
 * built. IsValidApply allows it only while the player has that status. Apply plays the skill
 * motion toward the target, runs the Lower effect alongside a one-second delay before walking
 * resumes, and then removes the status.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 特定の状態異常解除(敵->自キャラ)。
    /// </summary>
    public class SkillBreadPursuerDispelStatus : SkillBase
    {
        private StatusType _dispelStatusType;

        public SkillBreadPursuerDispelStatus(Skill skill, SkillOwner skillOwner, StatusType dispelStatusType)
            : base(skill, skillOwner)
            => _dispelStatusType = dispelStatusType;

        public override bool IsValidApply(Player player, Loc playerNextLoc)
        {
            if (!player.IsStatus(_dispelStatusType))
            {
                return false;
            }

            return true;
        }

        public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
        {
            sender.PlaySkill(sender.Toward(target));
            yield return sys.Parallel(Utils.DelayThen(1.0f,
                () => sender.PlayWalk(sender.Dir, false)), SSEffect.Lower(target));
            // The status is removed only after both parallel routines have finished.
            target.RemoveStatus(_dispelStatusType);
        }
    }
}
