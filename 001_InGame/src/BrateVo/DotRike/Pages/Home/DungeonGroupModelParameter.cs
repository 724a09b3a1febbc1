/*
 * Bundles the inputs for building a DungeonGroupModel into one value whose properties can only be
 * set inside the struct. Each constructor sets every property and stands for one way of entering:
 * a dungeon run with dungeon, character, floor and level, a run where the caller chooses only the
 * mode, replay of an AdventureResult, and replay from a JSON string. Properties a mode does not
 * use fall back to id 0, floor 1, level 1 and null payloads.
 */
using BrateVo.DotRike.Pages.Dungeon;

namespace BrateVo.DotRike.Pages.Home
{
    /// <summary>
    /// <see cref="DungeonGroupModel"/>の初期化パラメータ
    /// </summary>
    public struct DungeonGroupModelParameter
    {
        public int DungeonMasterId { get; private set; }
        public int CharacterMasterId { get; private set; }
        public int SelectedFloorNumber { get; private set; }
        public int PlayerLevel { get; private set; }
        public AdventureResult AdventureResult { get; private set; }
        public string DungeonReplayDataJson { get; private set; }
        /// <summary>
        /// Tells which of the other properties carry meaning; for example, only the DungeonReplay
        /// constructor stores a non-null AdventureResult.
        /// </summary>
        public DungeonGroupModel.ExecMode ExecMode { get; private set; }

        /// <summary>
        /// 本気報酬リトライ用
        /// </summary>
        public DungeonGroupModelParameter(int dungeonMasterId, int characterMasterId, int selectedFloorNumber = 1, int playerLevel = 1)
        {
            // Floor and level default to 1 when omitted, so new DungeonGroupModelParameter(5, 3)
            // yields floor 1, level 1 and mode Dungeon.
            DungeonMasterId = dungeonMasterId;
            CharacterMasterId = characterMasterId;
            SelectedFloorNumber = selectedFloorNumber;
            PlayerLevel = playerLevel;
            AdventureResult = null;
            DungeonReplayDataJson = null;
            ExecMode = DungeonGroupModel.ExecMode.Dungeon;
        }

        /// <summary>
        /// テストプレイ
        /// </summary>
        /// <param name="execMode"></param>
        public DungeonGroupModelParameter(DungeonGroupModel.ExecMode execMode)
        {
            // The mode comes from the caller, while both ids stay 0, so this parameter names no
            // dungeon or character.
            DungeonMasterId = 0;
            CharacterMasterId = 0;
            PlayerLevel = 1;
            SelectedFloorNumber = 1;
            AdventureResult = null;
            DungeonReplayDataJson = null;
            ExecMode = execMode;
        }
        /// <summary>
        /// 死骸の再生
        /// </summary>
        public DungeonGroupModelParameter(AdventureResult adventureResult)
        {
            DungeonMasterId = 0;
            CharacterMasterId = 0;
            PlayerLevel = 1;
            SelectedFloorNumber = 1;
            // Stored exactly as passed, with no null check here.
            AdventureResult = adventureResult;
            DungeonReplayDataJson = null;
            ExecMode = DungeonGroupModel.ExecMode.DungeonReplay;
        }
        /// <summary>
        /// 履歴から作成したAdventureResultを再生するのに使用
        /// 本来ならAdventureResultで渡すべきだが、DungeonReplayControllerのコードをAdventureResultに依存しない形で実装したため、無邪気にAdventureResultで渡すことが出来なかった
        /// </summary>
        public DungeonGroupModelParameter(string json)
        {
            DungeonMasterId = 0;
            CharacterMasterId = 0;
            PlayerLevel = 1;
            SelectedFloorNumber = 1;
            AdventureResult = null;
            // The JSON text is kept unparsed; DungeonReplayFromJson marks this string as the
            // payload to read.
            DungeonReplayDataJson = json;
            ExecMode = DungeonGroupModel.ExecMode.DungeonReplayFromJson;
        }
    }
}
