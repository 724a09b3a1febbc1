using System.Linq;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// Which characters the player may play. A character with a paid unlock condition is
    /// unlocked only by a confirmed purchase of its product.
    /// </summary>
    public class CharacterModel
    {
        readonly GameModel _game;

        public InventoryItem<int[]> UnlockedCharacterIds { get; private set; }

        internal CharacterModel(GameModel game)
        {
            _game = game;
            UnlockedCharacterIds = new InventoryItem<int[]>(new int[0]);
        }

        /// <summary>
        /// The character last chosen; the first character of the masters until one is chosen.
        /// </summary>
        public int LatestSelectedCharacterId => _game.Data.LatestSelectedCharacterId ?? _game.Masters.Characters.First().Id;

        public void SetLatestSelectedCharacterId(int characterMasterId)
        {
            _game.Data.LatestSelectedCharacterId = characterMasterId;
            _game.Save();
        }

        public bool IsUnlocked(int characterMasterId)
        {
            return UnlockedCharacterIds.Item.Contains(characterMasterId);
        }

        /// <summary>
        /// Unlocks a character without its dungeon or expedition condition (the debug menu's
        /// way). A paid character stays locked until its purchase is confirmed.
        /// </summary>
        public void UnlockCharacter(int characterMasterId)
        {
            var character = _game.Masters.GetCharacter(characterMasterId);
            if (character == null || character.GetUnlockConditionPaid() != null)
            {
                return;
            }
            if (!_game.Data.UnlockedCharacterIds.Contains(characterMasterId))
            {
                _game.Data.UnlockedCharacterIds.Add(characterMasterId);
                _game.Save();
            }
            Refresh();
        }

        /// <summary>
        /// Items the character can carry into a dungeon.
        /// </summary>
        public int GetBaggageCapacity(int characterMasterId)
        {
            var character = _game.Masters.GetCharacter(characterMasterId);
            return character == null ? 0 : character.ItemMaxCount;
        }

        /// <summary>
        /// Open by its condition, or by the debug menu's unlock unless it is paid.
        /// </summary>
        bool IsOpen(CharacterMaster character)
        {
            return (character.GetUnlockConditionPaid() == null && _game.Data.UnlockedCharacterIds.Contains(character.Id))
                || _game.IsMet(character.UnlockCondition);
        }

        internal void Refresh()
        {
            var ids = _game.Masters.Characters.Where(IsOpen).Select(x => x.Id).ToArray();
            if (!ids.SequenceEqual(UnlockedCharacterIds.Item))
            {
                UnlockedCharacterIds.Set(ids);
            }
        }
    }
}
