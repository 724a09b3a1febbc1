/*
 * Handles the player's swing in place. The swing sound always plays first. If the front cell is
 * reachable and holds an undiscovered trap, the swing reveals it; otherwise it only plays a
 * one-shot attack and returns to walking.
 */
using System.Collections;
using BrateVo.DotRike.Game;

namespace InGame
{
    public static class ProcPlayerSwing
    {
        private static IEnumerator FindOutTrap(Player player, FieldTrap fieldTrap, InGame.MainSystem sys)
        {
            player.PlayAttack();
            // Discovery waits for frame 7 of the attack animation, and the Muramasa status is
            // passed to OnDiscovered.
            yield return player.WaitAnimation(7);
            bool before = fieldTrap.Visible;
            fieldTrap.OnDiscovered(player.IsStatus(BrateVo.DotRike.StatusType.MuramasaWeapon));
            // The follow-up runs only when the trap went from hidden to visible: spike and pit
            // traps play their off state and the field's trap visibility is refreshed.
            if (!before && fieldTrap.Visible) {
                if (fieldTrap.IsSpike || fieldTrap.IsPit) {
                    fieldTrap.PlayOff();
                }

                sys.UpdateFieldTrapVisible();
            }

            yield return player.WaitAnimation(-1);
            player.PlayWalk();
        }

        public static IEnumerator Run(Player player, MainSystem sys)
        {
            var       frontLoc  = player.Front();
            var       fieldTrap = sys.FindFieldTrap(frontLoc);

            sys.Play(BrateVo.DotRike.ResourceModel.SoundEffects.PlayerWeaponSwing);
            if (player.IsReachAttack(player.Dir, sys.Floor) && fieldTrap != null && !fieldTrap.IsDiscovered) {
                yield return FindOutTrap(player, fieldTrap, sys);
            } else {
                yield return player.PlayOneShotAttack();
                player.PlayWalk();
            }
        }
    }
}
