/*
 * Supplies the checkpoint dialog's texts through Terms.Get on each read. FirstFloor and
 * FirstFloorStart are separate keys, and CheckpointStartFormat and StartLevelFormat come back raw
 * for the caller to fill.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonCheckpointDialog
    {
        public static string CheckpointStartFormat => Terms.Get("DungeonCheckpointDialog.CheckpointStartFormat");
        public static string Description => Terms.Get("DungeonCheckpointDialog.Description");
        public static string FirstFloor => Terms.Get("DungeonCheckpointDialog.FirstFloor");
        public static string FirstFloorStart => Terms.Get("DungeonCheckpointDialog.FirstFloorStart");
        public static string StartLevelFormat => Terms.Get("DungeonCheckpointDialog.StartLevelFormat");
    }
}
