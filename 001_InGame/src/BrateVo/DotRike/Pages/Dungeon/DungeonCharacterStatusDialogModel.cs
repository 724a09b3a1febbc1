using System;
using GeneratedCommon.Data;
using InGame;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// The player's status in the dungeon menu, read from the player when the dialog opens.
    /// </summary>
    public class DungeonCharacterStatusDialogModel : BindableBase
    {
        readonly Player _player;
        readonly PlayTimer _playTimer;

        public int DungeonTurnCount { get; private set; }

        public int NextExp { get; private set; }

        /// <summary>The portrait shown beside the status.</summary>
        public string ActorPath { get; private set; }

        public DungeonCharacterStatusDialogModel(Player player, int dungeonTurnCount, int nextExp, PlayTimer playTimer, string actorPath)
        {
            _player = player;
            DungeonTurnCount = dungeonTurnCount;
            NextExp = nextExp;
            _playTimer = playTimer;
            ActorPath = actorPath;
        }

        public string Name => _player.Name;

        public int Level => _player.LevelValue;

        public string Hp => $"{_player.Hp}/{_player.MaxHp}";

        public string Power => $"{_player.Power}/{_player.MaxPower}";

        public string Satiety => $"{_player.Satiety}/{_player.MaxSatiety}";

        public int Offense => _player.Offense;

        public int Defense => _player.Defense;

        public int Exp => _player.Exp;

        public int Gold => _player.Gold.Value;

        public TimeSpan ElapsedTime => _playTimer.ElapsedTime;

        /// <summary>
        /// The worn weapon, shield and accessory, one a line; a free slot reads as none.
        /// </summary>
        public string Equipments => string.Join("\n",
            NameOrNone(_player.EquippedWeapon), NameOrNone(_player.EquippedShield), NameOrNone(_player.EquippedAccessory));

        static string NameOrNone(DungeonItem item)
        {
            return item == null ? TermDefinition.Common.None : item.DisplayNameWithColor;
        }
    }
}
