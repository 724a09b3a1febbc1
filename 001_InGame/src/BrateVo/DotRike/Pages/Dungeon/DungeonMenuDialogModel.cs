using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// What the player chose in the dungeon menu; the dungeon opens the matching dialog or act.
    /// </summary>
    public enum DungeonMenuDialogResult
    {
        Close,
        Item,
        Foot,
        CharacterStatus,
        MessageHistory,
        Setting,
        Suspend,
    }

    /// <summary>
    /// The dungeon menu. The tutorial cannot be suspended, so it offers no suspend.
    /// </summary>
    public class DungeonMenuDialogModel : BindableBase
    {
        public bool IsTutorial { get; private set; }

        public DungeonMenuDialogModel(bool isTutorial)
        {
            IsTutorial = isTutorial;
        }
    }
}
