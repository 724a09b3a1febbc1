/*
 * Decides whether a finished run's replay can be played. Validate reads the replay through the
 * dungeon model's replay storage, using the result's file prefix, and packs the verdict into a
 * ReplayDataFileValidationResult whose message is null on success.
 */
using System;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike
{
    public class ReplayDataFileValidationResult
    {
        public bool Ok { get; private set; }

        public string ErrorMessage { get; private set; }

        public ReplayDataFileValidationResult(bool ok, string errorMessage)
        {
            Ok = ok;
            ErrorMessage = errorMessage;
        }
    }

    /// <summary>
    /// Whether a run's replay file can be played: it must exist, be readable and be of this
    /// data version.
    /// </summary>
    public static class ReplayDataFileValidationChecker
    {
        public static ReplayDataFileValidationResult Validate(AdventureResult adventureResult, DungeonModel dungeonModel)
        {
            try
            {
                var data = dungeonModel.DungeonReplayStorage.Read(adventureResult.ReplayDataFileNamePrefix);
                // Both parts must exist and both must carry the interruption storage's current
                // data version. A history part one version behind fails even when the interruption
                // part matches.
                var isCurrent = data.InterruptionData != null && data.HistoryData != null
                    && data.InterruptionData.Version == Game.DungeonInterruptionStorage.DataVersion
                    && data.HistoryData.Version == Game.DungeonInterruptionStorage.DataVersion;
                return isCurrent
                    ? new ReplayDataFileValidationResult(true, null)
                    : new ReplayDataFileValidationResult(false, TermDefinition.AdventureResultDetailDialog.ReplayDataFormatIsOld);
            }
            catch (Exception)
            {
                // Any exception thrown while reading or checking gets the same message as a
                // version mismatch.
                return new ReplayDataFileValidationResult(false, TermDefinition.AdventureResultDetailDialog.ReplayDataFormatIsOld);
            }
        }
    }
}
