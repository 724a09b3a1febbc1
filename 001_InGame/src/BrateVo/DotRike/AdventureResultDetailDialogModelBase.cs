/*
 * Prepares the display values shared by both adventure-result detail dialogs from one stored
 * result and the dungeon model. The constructor computes the boost text, the one-time flag, the
 * start floor and the character pose once. Later calls send protect changes and replay validation
 * through the dungeon model.
 */
using System;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;
using UniRx;
using UnityEngine;

namespace BrateVo.DotRike
{
    public class AdventureResultDetailDialogModelBase : BindableBase
    {
        public AdventureResult AdventureResult { get; private set; }
        public bool IsOneTimeDungeon { get; private set; }
        public int StartFloor { get; private set; }
        DungeonModel DungeonModel { get; set; }
        /// <summary>
        /// Returns the text after the first newline, so "A\nB" gives "B"; with no newline, IndexOf
        /// returns -1 and the whole text is returned.
        /// </summary>
        public string DeathReason => AdventureResult.ResultContent.Substring(AdventureResult.ResultContent.IndexOf('\n') + 1);
        public string BoostAbilityText { get; private set; }
        public RenderCharacterViewModel CharacterRenderViewModel { get; private set; }

        public AdventureResultDetailDialogModelBase(MasterRepository masters, AdventureResult result, DungeonModel dungeonModel)
        {
            AdventureResult = result;
            DungeonModel = dungeonModel;
            BoostAbilityText = result.BoostAbility == null ? TermDefinition.Common.None : AbilityTextFormatter.Format(result.BoostAbility, true);
            IsOneTimeDungeon = result.DungeonMaster.IsOneTime;
            StartFloor = 1;
            // The start floor stays 1 unless the dungeon has a checkpoint and this result started
            // from it; the checkpoint lookup runs even when the flag is false.
            if (dungeonModel.TryStartFromCheckpoint(result.DungeonMasterId, out var c) && result.IsStartFromCheckpoint)
            {
                StartFloor = c.FloorNumber;
            }

            // A clear poses the character as Joy and a death as Die; every other result type gets
            // None.
            var renderCharacterState = result.ResultType switch
            {
                DungeonResultType.GameClear => RenderCharacterViewModel.InitialRenderCharacterState.Joy,
                DungeonResultType.Death => RenderCharacterViewModel.InitialRenderCharacterState.Die,
                _ => RenderCharacterViewModel.InitialRenderCharacterState.None
            };

            var weapon = result.Weapon?.ItemMaster;
            var shield = result.Shield?.ItemMaster;
            
            CharacterRenderViewModel = new RenderCharacterViewModel(result.CharacterMaster.ImageId, weapon, shield, null, renderCharacterState);
        }

        public bool TrySetProtect(bool isProtected)
        {
            // Storage is keyed by the result's Date; the in-memory flag changes only after storage
            // accepts, so a refusal leaves the two in step.
            if (DungeonModel.RankingStorage.TrySetProtect(AdventureResult.Date, isProtected))
            {
                AdventureResult.IsProtected = isProtected;
                return true;
            }
            return false;
        }

        public ReplayDataFileValidationResult ValidateAdventureResult()
        {
            return ReplayDataFileValidationChecker.Validate(AdventureResult, DungeonModel);
        }
    }
}
