/*
 * Records seen dramas and tips as ReadRecord entries in the save data's ReadDramas and ReadTips
 * lists. IsUnread scans the list for a matching category, id and, for dramas, character; marking
 * as read adds a record only when none matches and then saves, and clearing empties the list and
 * saves.
 */
using System.Linq;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// Which dramas the player has seen, by category, id and character (0 for any).
    /// </summary>
    public class ReadDramaModel
    {
        readonly GameModel _game;

        internal ReadDramaModel(GameModel game)
        {
            _game = game;
        }

        public bool IsUnread(DramaCategory category, int dramaId)
        {
            // Character 0 matches only records stored with 0, not those of a particular character.
            return IsUnread(category, dramaId, 0);
        }

        public bool IsUnread(DramaCategory category, int dramaId, int characterMasterId)
        {
            // The category enum is compared as its int value, as it is stored.
            return !_game.Data.ReadDramas.Any(x => x.Category == (int)category && x.Id == dramaId && x.CharacterMasterId == characterMasterId);
        }

        public void SetDramaAsRead(DramaCategory category, int dramaId, int characterMasterId)
        {
            // An already read drama adds no duplicate and causes no save.
            if (!IsUnread(category, dramaId, characterMasterId))
            {
                return;
            }
            _game.Data.ReadDramas.Add(new ReadRecord { Category = (int)category, Id = dramaId, CharacterMasterId = characterMasterId });
            _game.Save();
        }

        public void ClearReadDramas()
        {
            _game.Data.ReadDramas.Clear();
            _game.Save();
        }
    }

    /// <summary>
    /// Which tips the player has seen.
    /// </summary>
    public class ReadTipsModel
    {
        readonly GameModel _game;

        internal ReadTipsModel(GameModel game)
        {
            _game = game;
        }

        public bool IsUnread(TipsCategory category, int tipsId)
        {
            return !_game.Data.ReadTips.Any(x => x.Category == (int)category && x.Id == tipsId);
        }

        public void SetTipsAsRead(TipsCategory category, int tipsId)
        {
            if (!IsUnread(category, tipsId))
            {
                return;
            }
            // CharacterMasterId is left unset for tips, and IsUnread for tips does not look at it.
            _game.Data.ReadTips.Add(new ReadRecord { Category = (int)category, Id = tipsId });
            _game.Save();
        }

        public void ClearReadTips()
        {
            _game.Data.ReadTips.Clear();
            _game.Save();
        }
    }

    /// <summary>
    /// Help on items (nothing kept yet).
    /// </summary>
    public class ItemGuideModel
    {
    }
}
