/*
 * Runs a trap the player set off. It reveals the trap, plays a sound and effect chosen by trap
 * kind, applies the trap's own effect, then may break the trap by its failure probability. After
 * the act, OnFinished stamps the firing turn and notifies the system. For a spike trap that stayed
 * intact, it also reserves a job that lowers the spikes once a later turn arrives. The record
 * tells firing by a foot command apart from firing by a move.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class ActPlayerFireTrap : ActPlayerTrapBase
    {
        /// <summary>
        /// Set only when a spike trap fired and did not break; OnFinished reads it to decide on the
        /// delayed PlayOff.
        /// </summary>
        private bool _isSpikeTrapDeactivate;
        private bool _fromFootCommand;

        public override bool IsMoveNextFloorRequested
        {
            get { return FieldTrap.Trap.IsMoveNextFloorRequested; }
        }
        
        public ActPlayerFireTrap(Player player, FieldTrap fieldTrap, bool fromFootCommand) : base(player, fieldTrap)
        {
            _fromFootCommand = fromFootCommand;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // Visibility before discovery, so a refresh happens only when the trap goes from
            // hidden to shown.
            var toVisible = FieldTrap.Visible;
            // Discovery is passed whether the actor has the LevitationSr status.
            FieldTrap.OnDiscovered(Actor.IsStatus(StatusType.LevitationSr));
            sys.Message(string.Format(TermDefinition.DungeonPage.ActPlayerFireTrap_StepOnFormat, MessageManager.MessageTrap(FieldTrap)));

            // The first matching kind wins. Kinds with no branch get no sound or effect here, but
            // still run the trap's Use below.
            if (FieldTrap.IsAlerm)
            {
                sys.Play(SoundEffects.EffectAlert);
                // 本来はモンスター、アイテム、罠トラップで処理が違うが、サードパーティは待ちが入るほうで実装する.
                yield return sys.ShowAlermIterator();
            }
            else if (FieldTrap.IsSpike)
            {
                sys.Play(SoundEffects.EffectSpike);
                FieldTrap.PlayOn();
            }
            else if (FieldTrap.IsPit)
            {
                sys.Play(SoundEffects.EffectPitfall);
                FieldTrap.PlayOn();
            }
            else if (FieldTrap.IsHunger || FieldTrap.IsDeepSleep || FieldTrap.IsBlindness || FieldTrap.IsShadowbind)
            {
                sys.Play(SoundEffects.EffectBadness);
                yield return SSEffect.SmokeSleep(Player);
            }
            else if (FieldTrap.IsRust)
            {
                sys.Play(SoundEffects.EffectBadness);
                yield return SSEffect.SmokeRust(Player);
            }
            else if (FieldTrap.IsMold)
            {
                sys.Play(SoundEffects.EffectBadness);
                yield return SSEffect.SmokeMold(Player);
            }

            // The trap effect runs for every kind, after the visual part.
            yield return FieldTrap.Trap.Use(Actor, sys);
            if (FieldTrap.IsSpike)
            {
                _isSpikeTrapDeactivate = true;
            }

            // 壊れる.
            if (sys.IsFire(FieldTrap.Trap.FailureProbability))
            {
                sys.Message(string.Format(TermDefinition.DungeonPage.ActPlayerFireTrap_BrokenFormat, MessageManager.MessageTrap(FieldTrap)));
                sys.RemoveFieldTrap(FieldTrap);
                sys.UpdateFieldTrapVisible();
                _isSpikeTrapDeactivate = false;
            }
            // visibleになったならupdateする.
            else if (!toVisible && FieldTrap.Visible)
            {
                sys.UpdateFieldTrapVisible();                
            }
        }

        public override void OnFinished(MainSystem sys)
        {
            base.OnFinished(sys);
            
            // Must be set before the job is reserved, because the job compares each turn against
            // it.
            FieldTrap.LastFiredTurn = sys.FloorTurnCount;
            if (_isSpikeTrapDeactivate)
            {
                // 数ターン後にfiredを止める.
                sys.ReserveJob(turn =>
                {
                    // The job returns false while the turn has not passed LastFiredTurn, and true
                    // after it lowers the spikes. Example: fired on turn 12, nothing happens on
                    // turn 12, spikes drop on turn 13. LastFiredTurn is read when the job runs, so
                    // a later firing pushes the drop back.
                    if (turn > FieldTrap.LastFiredTurn)
                    {
                        FieldTrap.PlayOff();
                        return true;
                    }
                    return false;
                });
            }
            sys.OnPlayerTrapFired(FieldTrap);
        }
        
        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(
                _fromFootCommand ? PlayerActType.FireTrapViaFootCommand : PlayerActType.FireTrapAsMove, 
                Player.Dir, 0, 0);
        }
    }
}
