/*
 * Handles a trap that was stepped on but did not go off. It shows the not-fired message and
 * discovers the trap. Spike and pit visuals are reset, and field visibility is refreshed only if
 * the trap just became visible. It finishes without waiting and is not recorded.
 */
using System.Collections;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    public class ActPlayerMissFireTrap : ActPlayerTrapBase
    {
        public ActPlayerMissFireTrap(Player player, FieldTrap fieldTrap) : base(player, fieldTrap)
        {
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            var toVisible = FieldTrap.Visible;

            sys.Message(string.Format(TermDefinition.DungeonPage.ActPlayerMissFireTrap_NotFire, MessageManager.MessageTrap(FieldTrap)));
            FieldTrap.OnDiscovered(Actor.IsStatus(StatusType.LevitationSr));
            
            if (FieldTrap.IsSpike || FieldTrap.IsPit)
            {
                // Spike and pit traps are put back to their lowered state; other kinds are left as
                // they are.
                FieldTrap.PlayOff();                
            }
            
            // visibleになったならupdateする.
            if (!toVisible && FieldTrap.Visible)
            {
                sys.UpdateFieldTrapVisible();                
            }
            yield break;
        }
        
        public override PlayerActRecord ToPlayerActRecord()
        {
            return PlayerActRecord.Discard;
        }
    }
}
