/*
 * Gives one dungeon page its view of the shared group model. Most properties read through to
 * DungeonGroupModel on every access, while equipped item ids, baggage items and the equipped
 * headgear are copied once when the page model is built. SaveAdventureResult records a finished
 * run in this order: a social report, moving baggage home, gallery updates, an analytics event,
 * then the dungeon model's result, whose return value it passes back. SaveReplayData stores replay
 * data for the same run, and the reward methods forward to the dungeon model.
 */
using System;
using System.Linq;
using WelneLio;
using WelneLio.Inventories;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages.Home;
using UO = UnityEngine.Object;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public class DungeonPageModel
    {
        private DungeonGroupModel GroupModel { get; set; }
        
        public MasterRepository Masters => GroupModel.Masters;

        public ItemModel ItemModel
        {
            get
            {
                return GroupModel.ItemModel;
            }
        }

        public ItemGuideModel ItemGuideModel
        {
            get
            {
                return GroupModel.ItemGuideModel;
            }
        }

        public OptionModel OptionModel
        {
            get
            {
                return GroupModel.OptionModel;
            }
        }

        public ReadDramaModel ReadDramaModel
        {
            get
            {
                return GroupModel.ReadDramaModel;
            }
        }

        public ReadTipsModel ReadTipsModel
        {
            get
            {
                return GroupModel.ReadTipsModel;
            }
        }

        public DungeonModel DungeonModel
        {
            get
            {
                return GroupModel.DungeonModel;
            }
        }

        public GalleryModel GalleryModel
        {
            get
            {
                return GroupModel.GalleryModel;
            }
        }

        public DungeonGroupModel.ExecMode Mode
        {
            get
            { 
                return GroupModel.Mode;
            }
        }

        public int SelectedDungeonMasterId
        {
            get
            {
                return GroupModel.SelectedDungeonMasterId;
            }
        }

        public int SelectedCharacterMasterId
        {
            get
            {
                return GroupModel.SelectedCharacterMasterId;
            }
        }

        public int SelectedFloorNumber
        {
            get
            {
                return GroupModel.SelectedFloorNumber;
            }
        }

        public int PlayerLevel
        {
            get
            {
                return GroupModel.PlayerLevel;
            }
        }

        public int[] EquippedItemIds { get; private set; }
        public Item[] BaggageItems { get; private set; }
        public ItemMaster EquippedHeadgear { get; private set; }

        public ExpeditionResult ExpeditionResult
        {
            get { return GroupModel.ExpeditionResult; }
        }
        public AdventureResult AdventureResult
        {
            get { return GroupModel.AdventureResult; }
        }
        public DungeonReplayData DungeonReplayData
        {
            get { return GroupModel.DungeonReplayData; }
        }

        public bool IsBoosting { get { return GroupModel.IsBoosting; } }

        public DungeonPageModel(DungeonGroupModel groupModel)
        {
            GroupModel = groupModel;
            // These copies reflect the items at construction time. SaveAdventureResult later
            // merges them with the run's items when the dungeon takes no items.
            EquippedItemIds = GroupModel.ItemModel.EquippedItemIds.Items.Select(x => x.Value).ToArray();
            BaggageItems = GroupModel.ItemModel.BaggageItems.Items.ToArray();
            // Uses the character id selected at construction; a later SetSelectedIds call does not
            // recompute it.
            EquippedHeadgear = GroupModel.ItemModel.GetEquippedHeadgear(SelectedCharacterMasterId);
        }

        public void SetSelectedIds(int dungeonMasterId, int characterMasterId)
        {
            // Selection changes go to the group model, so every page model over that group sees
            // them.
            GroupModel.SetSelectedIds(dungeonMasterId, characterMasterId);
        }

        public bool SaveAdventureResult(InGame.DungeonResult result, SocialController socialController)
        {
            socialController.ReportDungeonResult(result.AdventureResult);
            // A dungeon that takes no items left the bag at home, where what the run brings back joins it.
            var isBagHome = !Masters.GetDungeon(result.AdventureResult.DungeonMasterId).CanBringItem;
            // Example: with snapshot ids 1 and 2 and run id 5, a no-items dungeon moves 1, 2 and 5
            // home, and any other dungeon moves only 5. Concat keeps duplicates if the same id
            // appears in both.
            GroupModel.ItemModel.MovePlayerBaggageFromDungeonToHome(isBagHome ? EquippedItemIds.Concat(result.EquippedItemIds).ToArray() : result.EquippedItemIds,
                isBagHome ? BaggageItems.Concat(result.BaggageItems).ToArray() : result.BaggageItems);
            GroupModel.GalleryModel.AddGalleryAchievements(result.GalleryAchievements);
            GroupModel.GalleryModel.AddTotalDungeonPlayTimeSeconds(result.DungeonPlayTimeSeconds);
            // Any result type other than Success is logged as GameOverDungeon. The event name ends
            // with the dungeon id, such as FinishDungeon 12.
            if(result.ResultType == DungeonResultType.Success)
            {
                UnityEngine.Analytics.Analytics.CustomEvent("FinishDungeon " + result.AdventureResult.DungeonMasterId);
            }
            else
            {
                UnityEngine.Analytics.Analytics.CustomEvent("GameOverDungeon " + result.AdventureResult.DungeonMasterId);
            }
            return GroupModel.DungeonModel.AddAdventureResult(result.ResultType, result.AdventureResult);
        }

        public void SaveReplayData(InGame.DungeonResult dungeonResult, InGame.ReplayManager replayManager)
        {
            var adventureResult = dungeonResult.AdventureResult;
            // The replay manager builds the data for this result type, and it is saved under the
            // file-name prefix taken from the run's adventure result.
            var dungeonReplayData = replayManager.CreateReplayData(dungeonResult.ResultType);
            GroupModel.DungeonModel.DungeonReplayStorage.Save(adventureResult.ReplayDataFileNamePrefix, dungeonReplayData);
        }

        internal GiftMaster GetDungeonReward(int characterMasterId, int dungeonMasterId, int floorNumber)
        {
            // Looks up the gift for a character, dungeon and floor; the dungeon model decides what
            // is returned.
            return GroupModel.DungeonModel.GetDungeonReward(characterMasterId, dungeonMasterId, floorNumber);
        }

        internal void OpenDungeonReward(int giftMasterId)
        {
            GroupModel.DungeonModel.OpenDungeonReward(giftMasterId);
        }
    }
}
